/*
 * Builds the application's colour palette at startup: Initialize creates one SolidColorBrush per
 * key in the application-wide resource dictionary, then loads the App markup as its final step.
 * Each entry is a separate brush instance, so keys with equal colours stay independent, and
 * editing one leaves the others unchanged. Controls resolving these keys by name get whatever
 * value sits in the dictionary.
 */
using Avalonia;
using Avalonia.Markup.Xaml;

namespace PDFOrganizerWindows;

public partial class App : Application
{
    /// <summary>
    /// Runs when the application starts. Every assignment uses the dictionary indexer, so a
    /// repeated key would overwrite the earlier brush instead of throwing.
    /// </summary>
    public override void Initialize()
    {
        // The key names do not describe the colours: this one is a mid grey. Several keys below
        // share identical values; for example, seven of them resolve to pure white.
        this.Resources["TealBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(110, 110, 117)); // #6E6E75
        this.Resources["SlateBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(17, 24, 39)); // #111827
        this.Resources["PurpleBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(243, 244, 246)); // #F3F4F6
        this.Resources["CerulanBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 255, 255)); // #FFFFFF
        this.Resources["GroupsBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(232, 236, 241)); // #E8ECF1
        this.Resources["SnowBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(209, 213, 219)); // #D1D5DB
        this.Resources["IceBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(238, 240, 243)); // #EEF0F3
        this.Resources["RosyBrown"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(243, 244, 246)); // #F3F4F6
        this.Resources["SilverBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 255, 255)); // #FFFFFF
        this.Resources["PinestraBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(221, 227, 234)); // #DDE3EA
        this.Resources["BlackIceBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 255, 255)); // #FFFFFF
        this.Resources["PumpkinBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(232, 236, 241)); // #E8ECF1
        this.Resources["BakerMillerBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(221, 226, 232)); // #DDE2E8
        this.Resources["OhPumpkinBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(229, 231, 235)); // #E5E7EB
        this.Resources["JadeBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(221, 226, 232)); // #DDE2E8
        this.Resources["PumpkinPieBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(229, 231, 235)); // #E5E7EB
        this.Resources["MulbrushBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 255, 255)); // #FFFFFF
        this.Resources["RomansDarkBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 255, 255)); // #FFFFFF
        this.Resources["CPURedBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 255, 255)); // #FFFFFF
        this.Resources["CPUCoalBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(232, 236, 241));
        this.Resources["MemRedBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 255, 255));
        this.Resources["MemCoalBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(228, 232, 238));
        // FromArgb takes alpha first, so an alpha of 242 out of 255 makes this light grey about 95
        // percent opaque (242/255 ≈ 0.95), letting a little of the background show through.
        this.Resources["DiskSimpBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromArgb(242, 243, 244, 246));
        this.Resources["DiskCoalBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(31, 41, 55));
        this.Resources["DiskRedBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromArgb(242, 229, 231, 235));
        this.Resources["PinkBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(51, 65, 85));
        // Uses the same RGB as RightDripBrush, but with alpha 230, so it is about 90 percent
        // opaque (230/255 ≈ 0.90) rather than solid.
        this.Resources["PizzlezBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromArgb(230, 200, 247, 42));
        this.Resources["RizzlezBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(229, 231, 235));
        // FromRgb always gives full alpha, so this key yields the opaque near-black that
        // SlateBrush also uses.
        this.Resources["TransparentBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(17, 24, 39));
        this.Resources["CPUSplitGrid"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(209, 213, 219));
        // This grey is darker than CPUSplitGrid, and CPUSplitBorders is nearly white, so the three
        // split brushes have clearly different lightness.
        this.Resources["CPUSplitCells"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(192, 200, 207));
        this.Resources["CPUSplitBorders"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(252, 252, 253));
        this.Resources["RightDripBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(200, 247, 42));
        this.Resources["LeftDripBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(162, 107, 255));
        // The five ColdShanksy brushes form a numbered series of saturated colours: light blue,
        // orange, yellow, then two yellow-greens.
        this.Resources["ColdShanksyBrush1"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(97, 201, 255));
        this.Resources["ColdShanksyBrush2"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 179, 71));
        this.Resources["ColdShanksyBrush3"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(255, 210, 90));
        this.Resources["ColdShanksyBrush4"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(205, 220, 57));
        this.Resources["ColdShanksyBrush5"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(184, 221, 36));
        // The markup is loaded last, after every key above exists, so anything processed here can
        // already find these brushes by key.
        AvaloniaXamlLoader.Load(this);
    }
}
