/*
 * Builds the application's whole look in code, with no markup. InitializeTheme assembles one
 * resource dictionary that holds a dark and a light brush palette, shared corner radii and value
 * converters. It installs that dictionary as the application resources, then appends FluentTheme
 * and a long run of type and class styles. Most style setters look brushes up by key through
 * Dynamic, so a control's brush is resolved from the palette of the active theme variant. The
 * brush factories and the scroll bar template builder are static helpers that only InitializeTheme
 * calls. Styles are added in a fixed order, with later entries layered over FluentTheme and over
 * earlier entries.
 */
namespace PDFOrganizerWindows {
    using System;
    using Avalonia;
    using Avalonia.Animation;
    using Avalonia.Animation.Easings;
    using Avalonia.Controls;
    using Avalonia.Controls.Primitives;
    using Avalonia.Controls.Templates;
    using Avalonia.Layout;
    using Avalonia.Markup.Xaml.MarkupExtensions;
    using Avalonia.Media;
    using Avalonia.Media.Immutable;
    using Avalonia.Styling;
    using Avalonia.Themes.Fluent;
    using PDFOrganizerWindows.Converters;
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Avalonia.Application {
        
        /// <summary>
        /// Reads no state and returns nothing; everything it builds is stored in the Resources and
        /// Styles properties of this Application.
        /// </summary>
        private void InitializeTheme() {
            // Fixing the variant to Dark means brush keys resolve from the dark dictionary
            // whatever the operating system prefers. The light dictionary is reached only if this
            // property is changed later.
            RequestedThemeVariant = ThemeVariant.Dark;

            // Theme dictionaries answer the Brush keys according to the active variant, while the
            // radii and converters added directly are shared by both variants.
            var resources = new ResourceDictionary();
            // CreateDarkBrushes and CreateLightBrushes return fresh dictionaries on each call.
            // Both fill the same 48 keys in the same order, so a key added to only one would
            // resolve only under that variant.
            resources.ThemeDictionaries.Add(ThemeVariant.Dark, CreateDarkBrushes());
            resources.ThemeDictionaries.Add(ThemeVariant.Light, CreateLightBrushes());
            // The four arguments are the four corner radii, so every corner gets 16. RadiusMedium
            // gives 12 and RadiusSmall gives 8 in the same way.
            resources.Add("RadiusLarge", new CornerRadius(16, 16, 16, 16));
            resources.Add("RadiusMedium", new CornerRadius(12, 12, 12, 12));
            resources.Add("RadiusSmall", new CornerRadius(8, 8, 8, 8));
            // The converters are stored under these string keys, which are what resource lookups
            // elsewhere use to reach them. Each is a single instance shared by every lookup.
            resources.Add("ExpanderArrowConverter", new ExpanderArrowConverter());
            resources.Add("SelectionBackgroundConverter", new SelectionBackgroundConverter());
            resources.Add("CategoryNameFontSizeConverter", new CategoryNameFontSizeConverter());
            resources.Add("HexToBrushConverter", new HexToBrushConverter());
            resources.Add("BoolToBrushConverter", new BoolToBrushConverter());
            resources.Add("NotNullConverter", new NotNullConverter());
            resources.Add("ContrastForegroundConverter", new ContrastForegroundConverter());
            // Assignment replaces the application's resource dictionary as a whole rather than
            // merging into it. Keys placed there before this point are no longer reachable through
            // Resources.
            Resources = resources;

            // FluentTheme goes in first, so every style added after it sits later in the
            // collection and can layer its setters over the Fluent defaults.
            Styles.Add(new FluentTheme());

            // Window background comes from BrushWindow by key. A window therefore picks the entry
            // that matches the active variant, with no per-window code.
            Styles.Add(new Style(x => x.OfType<Window>()) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushWindow"),
                }
            });

            // The RadiusMedium value is read from the dictionary once, here, and is not a dynamic
            // lookup. Replacing that key afterwards would not change borders already styled this
            // way.
            Styles.Add(new Style(x => x.OfType<Border>()) {
                Setters = {
                    new Setter(Border.CornerRadiusProperty, resources["RadiusMedium"]),
                }
            });

            // The base Button style. Thickness(12, 8) is a horizontal then a vertical value,
            // giving 12 on the left and right and 8 on the top and bottom. Later class styles such
            // as accent and small override only the setters they repeat.
            Styles.Add(new Style(x => x.OfType<Button>()) {
                Setters = {
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextPrimary"),
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushPanelAlt"),
                    Dynamic(TemplatedControl.BorderBrushProperty, "BrushBorder"),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(12, 8)),
                    new Setter(TemplatedControl.FontSizeProperty, 13.0),
                    new Setter(TemplatedControl.FontFamilyProperty, new FontFamily("Segoe UI")),
                    new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                    new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                }
            });

            // The ':' prefix turns the name into a pseudo-class, so this setter applies only while
            // the pointer is over the button. The pressed style below follows the same pattern.
            Styles.Add(new Style(x => x.OfType<Button>().Class(":pointerover")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushBtnHover"),
                }
            });

            Styles.Add(new Style(x => x.OfType<Button>().Class(":pressed")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushBtnPressed"),
                }
            });

            // A plain class, added in code or markup as "accent". It swaps the colours to the
            // accent pair and enlarges padding to 14 horizontal and 10 vertical.
            Styles.Add(new Style(x => x.OfType<Button>().Class("accent")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushAccentGreen"),
                    Dynamic(TemplatedControl.BorderBrushProperty, "BrushAccentGreen"),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextOnAccent"),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(12)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(14, 10)),
                }
            });

            // Chaining two Class calls means both must hold, so this matches an accent button only
            // while hovered.
            Styles.Add(new Style(x => x.OfType<Button>().Class("accent").Class(":pointerover")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushAccentGreenHover"),
                }
            });

            // The three setters here override the padding, font size and corner radius of the base
            // style and leave its colours alone, so small can be combined with accent.
            Styles.Add(new Style(x => x.OfType<Button>().Class("small")) {
                Setters = {
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 6)),
                    new Setter(TemplatedControl.FontSizeProperty, 11.0),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8)),
                }
            });

            // The TextBlock text classes set only size, weight and a brush key. Font family is not
            // set on them and comes from elsewhere.
            Styles.Add(new Style(x => x.OfType<TextBlock>().Class("h1")) {
                Setters = {
                    new Setter(TextBlock.FontSizeProperty, 18.0),
                    Dynamic(TextBlock.ForegroundProperty, "BrushTextPrimary"),
                    new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                }
            });

            Styles.Add(new Style(x => x.OfType<TextBlock>().Class("header")) {
                Setters = {
                    Dynamic(TextBlock.ForegroundProperty, "BrushTextPrimary"),
                    new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                }
            });

            Styles.Add(new Style(x => x.OfType<TextBlock>().Class("subtle")) {
                Setters = {
                    Dynamic(TextBlock.ForegroundProperty, "BrushTextSecondary"),
                    new Setter(TextBlock.FontSizeProperty, 11.0),
                }
            });

            // Sidebar borders read RadiusLarge once, the same way the plain Border style reads
            // RadiusMedium, so the dictionary value is copied into the setter at this point.
            Styles.Add(new Style(x => x.OfType<Border>().Class("sidebar")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushSidebar"),
                    new Setter(Border.CornerRadiusProperty, resources["RadiusLarge"]),
                    Dynamic(Border.BorderBrushProperty, "BrushBorder"),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                }
            });

            // Both the background and the border are transparent, so an idle nav item shows only
            // its text. Colour appears through the hover and checked styles below.
            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("nav-item")) {
                Setters = {
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)),
                    new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(Colors.Transparent)),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(12, 6)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(12)),
                    new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                    new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextSecondary"),
                }
            });

            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("nav-item").Class(":pointerover")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushNavHover"),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextPrimary"),
                }
            });

            // Checked is the ToggleButton's on state. It uses the same text brush as hover but its
            // own background key, so the active item stays marked after the pointer leaves.
            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("nav-item").Class(":checked")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushNavActive"),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextPrimary"),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                }
            });

            // Badge uses the BrushNavActive key, the same background as a checked nav item,
            // together with right alignment so it sits at the far edge of its row.
            Styles.Add(new Style(x => x.OfType<Border>().Class("badge")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushNavActive"),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(10)),
                    new Setter(Decorator.PaddingProperty, new Thickness(8, 2)),
                    new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right),
                }
            });

            Styles.Add(new Style(x => x.OfType<TextBlock>().Class("badge-text")) {
                Setters = {
                    Dynamic(TextBlock.ForegroundProperty, "BrushTextSecondary"),
                    new Setter(TextBlock.FontSizeProperty, 12.0),
                    new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                }
            });

            // Unlike the keyed styles, this brush is a fixed value passed in as a packed colour.
            // It does not change with the theme variant, even though dark BrushBadgeBg holds the
            // same number.
            Styles.Add(new Style(x => x.OfType<Border>().Class("pill-new")) {
                Setters = {
                    new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(0xFF5DA9FFU)),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(8)),
                    new Setter(Decorator.PaddingProperty, new Thickness(6, 2)),
                    new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left),
                }
            });

            Styles.Add(new Style(x => x.OfType<TextBlock>().Class("pill-text")) {
                Setters = {
                    new Setter(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(Colors.White)),
                    new Setter(TextBlock.FontSizeProperty, 11.0),
                    new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                }
            });

            // Applies only to TextBoxes given the "path" class. Other TextBoxes keep the Fluent
            // look.
            Styles.Add(new Style(x => x.OfType<TextBox>().Class("path")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushInput"),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextPrimary"),
                    Dynamic(TemplatedControl.BorderBrushProperty, "BrushBorder"),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(10, 8)),
                    new Setter(TemplatedControl.FontSizeProperty, 13.0),
                }
            });

            // The card, stat-card, doc-card and file-card classes share the BrushBorder key and a
            // one-pixel border. They differ in background key, corner radius and padding, for
            // example 18 and 14 for card against 12 and 10 for file-card.
            Styles.Add(new Style(x => x.OfType<Border>().Class("card")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushPanel"),
                    Dynamic(Border.BorderBrushProperty, "BrushBorder"),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(18)),
                    new Setter(Decorator.PaddingProperty, new Thickness(14)),
                }
            });

            Styles.Add(new Style(x => x.OfType<Border>().Class("stat-card")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushStatCard"),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
                    new Setter(Decorator.PaddingProperty, new Thickness(12)),
                    Dynamic(Border.BorderBrushProperty, "BrushBorder"),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                }
            });

            Styles.Add(new Style(x => x.OfType<Border>().Class("doc-card")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushDocCard"),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(18)),
                    new Setter(Decorator.PaddingProperty, new Thickness(12)),
                    Dynamic(Border.BorderBrushProperty, "BrushBorder"),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                }
            });

            Styles.Add(new Style(x => x.OfType<Border>().Class("file-card")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushCard"),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
                    new Setter(Decorator.PaddingProperty, new Thickness(10)),
                    Dynamic(Border.BorderBrushProperty, "BrushBorder"),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                }
            });

            // Combines the file-card and selected classes. It changes only the background, so a
            // selected card keeps the 12 radius and 10 padding of the plain file-card style.
            Styles.Add(new Style(x => x.OfType<Border>().Class("file-card").Class("selected")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushCardSelected"),
                }
            });

            // On hover only the border brush changes. A card that is both selected and hovered
            // shows the selected background with the strong border.
            Styles.Add(new Style(x => x.OfType<Border>().Class("file-card").Class(":pointerover")) {
                Setters = {
                    Dynamic(Border.BorderBrushProperty, "BrushAccentGreenStrong"),
                }
            });

            // Like pill-new, this uses a hard-coded brush that is the same under both variants.
            Styles.Add(new Style(x => x.OfType<Border>().Class("pill-review")) {
                Setters = {
                    new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(0xFFE53935U)),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(8)),
                    new Setter(Decorator.PaddingProperty, new Thickness(6, 2)),
                    new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left),
                }
            });

            // The segment toggle is transparent when unchecked and filled with the accent pair
            // when checked. This mirrors the accent button colours.
            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("segment")) {
                Setters = {
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)),
                    Dynamic(TemplatedControl.BorderBrushProperty, "BrushBorder"),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 6)),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextSecondary"),
                }
            });

            // Only background and foreground are set here, so a checked segment keeps its
            // one-pixel border and 8 radius.
            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("segment").Class(":checked")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushAccentGreen"),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextOnAccent"),
                }
            });

            // Replaces the control template of every ScrollBar with the one BuildScrollBarTemplate
            // returns. Zeroing the minimum width and height lets the slim 10-pixel track set the
            // size.
            Styles.Add(new Style(x => x.OfType<ScrollBar>()) {
                Setters = {
                    new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<ScrollBar>(BuildScrollBarTemplate)),
                    new Setter(Layoutable.MinWidthProperty, 0.0),
                    new Setter(Layoutable.MinHeightProperty, 0.0),
                }
            });

            // A second Button style whose only setter is Transitions. Background and border brush
            // changes from hover, press or theme swaps fade over 150 ms instead of jumping.
            Styles.Add(new Style(x => x.OfType<Button>()) {
                Setters = {
                    new Setter(Animatable.TransitionsProperty, new Transitions {
                        new BrushTransition { Property = TemplatedControl.BackgroundProperty, Duration = TimeSpan.FromMilliseconds(150) },
                        new BrushTransition { Property = TemplatedControl.BorderBrushProperty, Duration = TimeSpan.FromMilliseconds(150) },
                    }),
                }
            });

            // Selectors.Or lets one style match any of the four card classes, so all four share
            // one 200 ms brush fade for background and border.
            Styles.Add(new Style(x => Selectors.Or(
                x.OfType<Border>().Class("card"),
                x.OfType<Border>().Class("stat-card"),
                x.OfType<Border>().Class("doc-card"),
                x.OfType<Border>().Class("file-card"))) {
                Setters = {
                    new Setter(Animatable.TransitionsProperty, new Transitions {
                        new BrushTransition { Property = Border.BackgroundProperty, Duration = TimeSpan.FromMilliseconds(200) },
                        new BrushTransition { Property = Border.BorderBrushProperty, Duration = TimeSpan.FromMilliseconds(200) },
                    }),
                }
            });

            // An animation in a style runs when a control begins to match, so each Border that
            // gets the file-card class fades in.
            Styles.Add(new Style(x => x.OfType<Border>().Class("file-card")) {
                Animations = {
                    new Animation {
                        // Over 300 ms with a cubic ease-out, opacity rises from 0 to 1, so most of
                        // the change happens early. Backward fill holds the first frame's opacity
                        // of 0 until the animation starts, so the card never flashes at full
                        // opacity first.
                        Duration = TimeSpan.FromMilliseconds(300),
                        Easing = new CubicEaseOut(),
                        FillMode = FillMode.Backward,
                        Children = {
                            new KeyFrame {
                                // Cue 0.0 is the start of the duration and Cue 1.0 is the end.
                                Cue = new Cue(0.0),
                                Setters = { new Setter(Visual.OpacityProperty, 0.0) },
                            },
                            new KeyFrame {
                                Cue = new Cue(1.0),
                                Setters = { new Setter(Visual.OpacityProperty, 1.0) },
                            },
                        },
                    },
                }
            });

            // Gives toast borders an opacity transition, so code that sets Opacity sees a 250 ms
            // fade rather than an instant show or hide. Overlay borders below get the same
            // treatment over 200 ms.
            Styles.Add(new Style(x => x.OfType<Border>().Class("toast")) {
                Setters = {
                    new Setter(Animatable.TransitionsProperty, new Transitions {
                        new DoubleTransition { Property = Visual.OpacityProperty, Duration = TimeSpan.FromMilliseconds(250) },
                    }),
                }
            });

            Styles.Add(new Style(x => x.OfType<Border>().Class("overlay")) {
                Setters = {
                    new Setter(Animatable.TransitionsProperty, new Transitions {
                        new DoubleTransition { Property = Visual.OpacityProperty, Duration = TimeSpan.FromMilliseconds(200) },
                    }),
                }
            });
        }
        
        /// <summary>
        /// A slim scroll bar: a track whose thumb is a rounded bar in BrushThumb; range, value
        /// and orientation follow the scroll bar.
        /// </summary>
        private static Control BuildScrollBarTemplate(ScrollBar scrollBar, INameScope scope) {
            // The thumb's own template is a rounded Border with a 4-pixel radius that fills the
            // thumb.
            var thumb = new Thumb {
                Template = new FuncControlTemplate<Thumb>((_, _) => {
                    var bar = new Border { CornerRadius = new CornerRadius(4) };
                    // Binding to the resource observable, rather than reading the brush once,
                    // makes the thumb colour follow BrushThumb when the theme variant changes.
                    bar.Bind(Border.BackgroundProperty, bar.GetResourceObservable("BrushThumb"));
                    return bar;
                }),
            };
            // Margin 2 on a 10-pixel track means a vertical bar takes 2 + 10 + 2 = 14 pixels
            // across inside the outer Border.
            var track = new Track { Name = "PART_Track", Thumb = thumb, Margin = new Thickness(2) };
            // The '!' indexer sets up a one-way binding from the scroll bar to the track, so
            // minimum, maximum, viewport size and orientation flow only from ScrollBar to Track.
            track[!Track.MinimumProperty] = scrollBar[!RangeBase.MinimumProperty];
            track[!Track.MaximumProperty] = scrollBar[!RangeBase.MaximumProperty];
            // The '!!' form is two-way. Dragging the thumb changes Track.Value, and that change is
            // written back to the ScrollBar's Value, which the scrolling content follows.
            track[!!Track.ValueProperty] = scrollBar[!!RangeBase.ValueProperty];
            track[!Track.ViewportSizeProperty] = scrollBar[!ScrollBar.ViewportSizeProperty];
            track[!Track.OrientationProperty] = scrollBar[!ScrollBar.OrientationProperty];
            // Orientation is read once, while the template is being built. This reversed flag and
            // the fixed width or height below are not re-evaluated if Orientation changes
            // afterwards, even though the Orientation binding itself keeps updating.
            track.IsDirectionReversed = scrollBar.Orientation == Orientation.Vertical;
            // Only the cross-axis is fixed, 10 wide for vertical and 10 high for horizontal. The
            // length along the scroll direction stays free so the track can stretch.
            if (scrollBar.Orientation == Orientation.Vertical) track.Width = 10; else track.Height = 10;
            // Registering the track in the template's name scope under PART_Track lets lookups of
            // that part by name find this instance.
            scope.Register(track.Name, track);
            // A transparent background, unlike no background, takes part in hit-testing, so
            // pointer input over the empty margin still reaches the scroll bar.
            return new Border { Background = Brushes.Transparent, Child = track };
        }

        /// <summary>
        /// Wraps a DynamicResourceExtension in a Setter, so the key is resolved on each styled
        /// control and the value updates when the matching theme dictionary entry changes.
        /// </summary>
        private static Setter Dynamic(AvaloniaProperty property, string key) {
            return new Setter(property, new DynamicResourceExtension(key));
        }
        
        /// <summary>
        /// Each uint passed to ImmutableSolidColorBrush is one colour packed with alpha in the top
        /// byte. For example, 0x80 in the top byte of BrushPreviewInner gives roughly half opacity
        /// and 0x22 in BrushOverlay is more transparent still.
        /// </summary>
        private static ResourceDictionary CreateDarkBrushes() {
            var dark = new ResourceDictionary();
            dark.Add("BrushBackground", new ImmutableSolidColorBrush(0xFF292C1DU));
            dark.Add("BrushPanel", new ImmutableSolidColorBrush(0xFF433B4EU));
            dark.Add("BrushPanelAlt", new ImmutableSolidColorBrush(0xFF55A93CU));
            dark.Add("BrushBorder", new ImmutableSolidColorBrush(0xFF36224BU));
            dark.Add("BrushSidebar", new ImmutableSolidColorBrush(0xFF2E105CU));
            dark.Add("BrushWindow", new ImmutableSolidColorBrush(0xFF10062EU));
            dark.Add("BrushCard", new ImmutableSolidColorBrush(0xFF351C1BU));
            dark.Add("BrushCardSelected", new ImmutableSolidColorBrush(0xFF3A3530U));
            dark.Add("BrushInput", new ImmutableSolidColorBrush(0xFF2E105CU));
            dark.Add("BrushBtnHover", new ImmutableSolidColorBrush(0xFF3B3D49U));
            dark.Add("BrushBtnPressed", new ImmutableSolidColorBrush(0xFF403E6BU));
            dark.Add("BrushNavHover", new ImmutableSolidColorBrush(0xFF2A3847U));
            dark.Add("BrushNavActive", new ImmutableSolidColorBrush(0xFF351C1BU));
            dark.Add("BrushBadgeBg", new ImmutableSolidColorBrush(0xFF5DA9FFU));
            dark.Add("BrushStatCard", new ImmutableSolidColorBrush(0xFF3A3734U));
            dark.Add("BrushDocCard", new ImmutableSolidColorBrush(0xFF3D3C20U));
            dark.Add("BrushMainCard", new ImmutableSolidColorBrush(0xFF0D0C51U));
            dark.Add("BrushPreview", new ImmutableSolidColorBrush(0xFF499441U));
            dark.Add("BrushPreviewHost", new ImmutableSolidColorBrush(0xFF509345U));
            dark.Add("BrushPreviewInner", new ImmutableSolidColorBrush(0x80664545U));
            dark.Add("BrushOverlay", new ImmutableSolidColorBrush(0x22222222U));
            dark.Add("BrushOverlayText", new ImmutableSolidColorBrush(0xFFAAAEFFU));
            dark.Add("BrushOverlayChip", new ImmutableSolidColorBrush(0x75F9CCE5U));
            dark.Add("BrushOverlayChipText", new ImmutableSolidColorBrush(0x22222222U));
            dark.Add("BrushToast", new ImmutableSolidColorBrush(0xFF311322U));
            dark.Add("BrushPathButton", new ImmutableSolidColorBrush(0xFF311322U));
            dark.Add("BrushPathButtonText", new ImmutableSolidColorBrush(0xFF493EABU));
            dark.Add("BrushPathButtonHover", new ImmutableSolidColorBrush(0xFF34155BU));
            dark.Add("BrushPathButtonPressed", new ImmutableSolidColorBrush(0xFF499441U));
            dark.Add("BrushSettingsHeader", new ImmutableSolidColorBrush(0xFF7684D6U));
            // The seven BrushAccent entries from AccentGreen through AccentGreenHover carry the
            // same numbers in the light dictionary. These keys look the same under either variant.
            dark.Add("BrushAccentGreen", new ImmutableSolidColorBrush(0xFF026146U));
            dark.Add("BrushAccentPurple", new ImmutableSolidColorBrush(0xFF53AA08U));
            dark.Add("BrushAccentBlue", new ImmutableSolidColorBrush(0xFF0071DAU));
            dark.Add("BrushAccentOrange", new ImmutableSolidColorBrush(0xFFF7D72EU));
            dark.Add("BrushAccentYellow", new ImmutableSolidColorBrush(0xFFFFE1ACU));
            dark.Add("BrushAccentGreenStrong", new ImmutableSolidColorBrush(0xFF27BE65U));
            dark.Add("BrushAccentGreenHover", new ImmutableSolidColorBrush(0xFF370B49U));
            dark.Add("BrushTextPrimary", new ImmutableSolidColorBrush(0xFFF3F4FDU));
            dark.Add("BrushTextSecondary", new ImmutableSolidColorBrush(0xFF60658BU));
            dark.Add("BrushTextMuted", new ImmutableSolidColorBrush(0xFF7976B7U));
            dark.Add("BrushTextOnAccent", new ImmutableSolidColorBrush(0xFF026A0BU));
            dark.Add("BrushAccent", new ImmutableSolidColorBrush(0xFF00A68CU));
            dark.Add("BrushAccentHover", new ImmutableSolidColorBrush(0xFF2ABEABU));
            dark.Add("BrushAccentLight", new ImmutableSolidColorBrush(0x3300A68CU));
            dark.Add("BrushBorderStrong", new ImmutableSolidColorBrush(0xFF55556AU));
            dark.Add("BrushCardHover", new ImmutableSolidColorBrush(0xFF32323CU));
            dark.Add("BrushTextCaption", new ImmutableSolidColorBrush(0xFF9896A0U));
            dark.Add("BrushThumb", new ImmutableSolidColorBrush(0xFF4A4A58U));
            return dark;
        }
        
        /// <summary>
        /// Same key set as CreateDarkBrushes, with light-variant values. It is consulted only when
        /// the active variant is Light.
        /// </summary>
        private static ResourceDictionary CreateLightBrushes() {
            var light = new ResourceDictionary();
            light.Add("BrushBackground", new ImmutableSolidColorBrush(0xFFE6ECF3U));
            light.Add("BrushPanel", new ImmutableSolidColorBrush(0xFFEEE9F0U));
            light.Add("BrushPanelAlt", new ImmutableSolidColorBrush(0xFFFEEFEDU));
            light.Add("BrushBorder", new ImmutableSolidColorBrush(0xFFF009BDU));
            light.Add("BrushSidebar", new ImmutableSolidColorBrush(0xFFF3E9EFU));
            light.Add("BrushWindow", new ImmutableSolidColorBrush(0xFFF8F7F8U));
            light.Add("BrushCard", new ImmutableSolidColorBrush(0xFFFCF800U));
            light.Add("BrushCardSelected", new ImmutableSolidColorBrush(0xFFE8FAF0U));
            light.Add("BrushInput", new ImmutableSolidColorBrush(0xFFFCF800U));
            light.Add("BrushBtnHover", new ImmutableSolidColorBrush(0xFFE6F4EDU));
            light.Add("BrushBtnPressed", new ImmutableSolidColorBrush(0xFFFEEFEDU));
            light.Add("BrushNavHover", new ImmutableSolidColorBrush(0xFFF1F0CFU));
            light.Add("BrushNavActive", new ImmutableSolidColorBrush(0xFFF009BDU));
            light.Add("BrushBadgeBg", new ImmutableSolidColorBrush(0xFFE8F3C3U));
            light.Add("BrushStatCard", new ImmutableSolidColorBrush(0xFFFCF800U));
            light.Add("BrushDocCard", new ImmutableSolidColorBrush(0xFFF8F7F8U));
            light.Add("BrushMainCard", new ImmutableSolidColorBrush(0xFFECECE0U));
            light.Add("BrushPreview", new ImmutableSolidColorBrush(0xFFE6ECF3U));
            light.Add("BrushPreviewHost", new ImmutableSolidColorBrush(0xFFC7C1DDU));
            light.Add("BrushPreviewInner", new ImmutableSolidColorBrush(0xFFF8F5DFU));
            light.Add("BrushOverlay", new ImmutableSolidColorBrush(0xBCF9466EU));
            light.Add("BrushOverlayText", new ImmutableSolidColorBrush(0xFF263237U));
            light.Add("BrushOverlayChip", new ImmutableSolidColorBrush(0xD125227AU));
            light.Add("BrushOverlayChipText", new ImmutableSolidColorBrush(0xFF263237U));
            light.Add("BrushToast", new ImmutableSolidColorBrush(0xFFF0E5D4U));
            // Several light entries, including the path button brushes and BrushSettingsHeader,
            // have a top byte below FF, so they are partly see-through and blend with what lies
            // behind them.
            light.Add("BrushPathButton", new ImmutableSolidColorBrush(0x28065DF9U));
            light.Add("BrushPathButtonText", new ImmutableSolidColorBrush(0xFF1F2480U));
            light.Add("BrushPathButtonHover", new ImmutableSolidColorBrush(0x28FA1714U));
            light.Add("BrushPathButtonPressed", new ImmutableSolidColorBrush(0x28FA1714U));
            light.Add("BrushSettingsHeader", new ImmutableSolidColorBrush(0xB92C609FU));
            light.Add("BrushAccentGreen", new ImmutableSolidColorBrush(0xFF026146U));
            light.Add("BrushAccentPurple", new ImmutableSolidColorBrush(0xFF53AA08U));
            light.Add("BrushAccentBlue", new ImmutableSolidColorBrush(0xFF0071DAU));
            light.Add("BrushAccentOrange", new ImmutableSolidColorBrush(0xFFF7D72EU));
            light.Add("BrushAccentYellow", new ImmutableSolidColorBrush(0xFFFFE1ACU));
            light.Add("BrushAccentGreenStrong", new ImmutableSolidColorBrush(0xFF27BE65U));
            light.Add("BrushAccentGreenHover", new ImmutableSolidColorBrush(0xFF370B49U));
            light.Add("BrushTextPrimary", new ImmutableSolidColorBrush(0xFF0268F9U));
            light.Add("BrushTextSecondary", new ImmutableSolidColorBrush(0xFF434751U));
            light.Add("BrushTextMuted", new ImmutableSolidColorBrush(0xFF6A6D81U));
            // BrushTextOnAccent and BrushTextPrimary hold the same value in this dictionary,
            // though not in the dark one.
            light.Add("BrushTextOnAccent", new ImmutableSolidColorBrush(0xFF0268F9U));
            light.Add("BrushAccent", new ImmutableSolidColorBrush(0xFF00896EU));
            light.Add("BrushAccentHover", new ImmutableSolidColorBrush(0xFF00A68CU));
            light.Add("BrushAccentLight", new ImmutableSolidColorBrush(0x2200896EU));
            light.Add("BrushBorderStrong", new ImmutableSolidColorBrush(0xFFB8B2A8U));
            light.Add("BrushCardHover", new ImmutableSolidColorBrush(0xFFF2EFEAU));
            light.Add("BrushTextCaption", new ImmutableSolidColorBrush(0xFF6B6880U));
            light.Add("BrushThumb", new ImmutableSolidColorBrush(0xFFC8C2B8U));
            return light;
        }
    }
}
