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
        
        private void InitializeTheme() {
            RequestedThemeVariant = ThemeVariant.Dark;

            var resources = new ResourceDictionary();
            resources.ThemeDictionaries.Add(ThemeVariant.Dark, CreateDarkBrushes());
            resources.ThemeDictionaries.Add(ThemeVariant.Light, CreateLightBrushes());
            resources.Add("RadiusLarge", new CornerRadius(16, 16, 16, 16));
            resources.Add("RadiusMedium", new CornerRadius(12, 12, 12, 12));
            resources.Add("RadiusSmall", new CornerRadius(8, 8, 8, 8));
            resources.Add("ExpanderArrowConverter", new ExpanderArrowConverter());
            resources.Add("SelectionBackgroundConverter", new SelectionBackgroundConverter());
            resources.Add("CategoryNameFontSizeConverter", new CategoryNameFontSizeConverter());
            resources.Add("HexToBrushConverter", new HexToBrushConverter());
            resources.Add("BoolToBrushConverter", new BoolToBrushConverter());
            resources.Add("NotNullConverter", new NotNullConverter());
            resources.Add("ContrastForegroundConverter", new ContrastForegroundConverter());
            Resources = resources;

            Styles.Add(new FluentTheme());

            Styles.Add(new Style(x => x.OfType<Window>()) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushWindow"),
                }
            });

            Styles.Add(new Style(x => x.OfType<Border>()) {
                Setters = {
                    new Setter(Border.CornerRadiusProperty, resources["RadiusMedium"]),
                }
            });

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

            Styles.Add(new Style(x => x.OfType<Button>().Class("accent")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushAccentGreen"),
                    Dynamic(TemplatedControl.BorderBrushProperty, "BrushAccentGreen"),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextOnAccent"),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(12)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(14, 10)),
                }
            });

            Styles.Add(new Style(x => x.OfType<Button>().Class("accent").Class(":pointerover")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushAccentGreenHover"),
                }
            });

            Styles.Add(new Style(x => x.OfType<Button>().Class("small")) {
                Setters = {
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 6)),
                    new Setter(TemplatedControl.FontSizeProperty, 11.0),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8)),
                }
            });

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

            Styles.Add(new Style(x => x.OfType<Border>().Class("sidebar")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushSidebar"),
                    new Setter(Border.CornerRadiusProperty, resources["RadiusLarge"]),
                    Dynamic(Border.BorderBrushProperty, "BrushBorder"),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                }
            });

            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("nav-item")) {
                Setters = {
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(16777215U)),
                    new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(16777215U)),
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

            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("nav-item").Class(":checked")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushNavActive"),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextPrimary"),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                }
            });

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

            Styles.Add(new Style(x => x.OfType<Border>().Class("pill-new")) {
                Setters = {
                    new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(4284328447U)),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(8)),
                    new Setter(Decorator.PaddingProperty, new Thickness(6, 2)),
                    new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left),
                }
            });

            Styles.Add(new Style(x => x.OfType<TextBlock>().Class("pill-text")) {
                Setters = {
                    new Setter(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(4294967295U)),
                    new Setter(TextBlock.FontSizeProperty, 11.0),
                    new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                }
            });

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

            Styles.Add(new Style(x => x.OfType<Border>().Class("file-card").Class("selected")) {
                Setters = {
                    Dynamic(Border.BackgroundProperty, "BrushCardSelected"),
                }
            });

            Styles.Add(new Style(x => x.OfType<Border>().Class("file-card").Class(":pointerover")) {
                Setters = {
                    Dynamic(Border.BorderBrushProperty, "BrushAccentGreenStrong"),
                }
            });

            Styles.Add(new Style(x => x.OfType<Border>().Class("pill-review")) {
                Setters = {
                    new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(4293212469U)),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(8)),
                    new Setter(Decorator.PaddingProperty, new Thickness(6, 2)),
                    new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left),
                }
            });

            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("segment")) {
                Setters = {
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(16777215U)),
                    Dynamic(TemplatedControl.BorderBrushProperty, "BrushBorder"),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 6)),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextSecondary"),
                }
            });

            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("segment").Class(":checked")) {
                Setters = {
                    Dynamic(TemplatedControl.BackgroundProperty, "BrushAccentGreen"),
                    Dynamic(TemplatedControl.ForegroundProperty, "BrushTextOnAccent"),
                }
            });

            Styles.Add(new Style(x => x.OfType<ScrollBar>()) {
                Setters = {
                    new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<ScrollBar>(BuildScrollBarTemplate)),
                    new Setter(Layoutable.MinWidthProperty, 0.0),
                    new Setter(Layoutable.MinHeightProperty, 0.0),
                }
            });

            Styles.Add(new Style(x => x.OfType<Button>()) {
                Setters = {
                    new Setter(Animatable.TransitionsProperty, new Transitions {
                        new BrushTransition { Property = TemplatedControl.BackgroundProperty, Duration = TimeSpan.FromMilliseconds(150) },
                        new BrushTransition { Property = TemplatedControl.BorderBrushProperty, Duration = TimeSpan.FromMilliseconds(150) },
                    }),
                }
            });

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

            Styles.Add(new Style(x => x.OfType<Border>().Class("file-card")) {
                Animations = {
                    new Animation {
                        Duration = TimeSpan.FromMilliseconds(300),
                        Easing = new CubicEaseOut(),
                        FillMode = FillMode.Backward,
                        Children = {
                            new KeyFrame {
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
            var thumb = new Thumb {
                Template = new FuncControlTemplate<Thumb>((_, _) => {
                    var bar = new Border { CornerRadius = new CornerRadius(4) };
                    bar.Bind(Border.BackgroundProperty, bar.GetResourceObservable("BrushThumb"));
                    return bar;
                }),
            };
            var track = new Track { Name = "PART_Track", Thumb = thumb, Margin = new Thickness(2) };
            track[!Track.MinimumProperty] = scrollBar[!RangeBase.MinimumProperty];
            track[!Track.MaximumProperty] = scrollBar[!RangeBase.MaximumProperty];
            track[!!Track.ValueProperty] = scrollBar[!!RangeBase.ValueProperty];
            track[!Track.ViewportSizeProperty] = scrollBar[!ScrollBar.ViewportSizeProperty];
            track[!Track.OrientationProperty] = scrollBar[!ScrollBar.OrientationProperty];
            track.IsDirectionReversed = scrollBar.Orientation == Orientation.Vertical;
            if (scrollBar.Orientation == Orientation.Vertical) track.Width = 10; else track.Height = 10;
            scope.Register(track.Name, track);
            return new Border { Background = Brushes.Transparent, Child = track };
        }

        private static Setter Dynamic(AvaloniaProperty property, string key) {
            return new Setter(property, new DynamicResourceExtension(key));
        }
        
        private static ResourceDictionary CreateDarkBrushes() {
            var dark = new ResourceDictionary();
            dark.Add("BrushBackground", new ImmutableSolidColorBrush(4280888349U));
            dark.Add("BrushPanel", new ImmutableSolidColorBrush(4282596174U));
            dark.Add("BrushPanelAlt", new ImmutableSolidColorBrush(4283803964U));
            dark.Add("BrushBorder", new ImmutableSolidColorBrush(4281737803U));
            dark.Add("BrushSidebar", new ImmutableSolidColorBrush(4281208924U));
            dark.Add("BrushWindow", new ImmutableSolidColorBrush(4279240238U));
            dark.Add("BrushCard", new ImmutableSolidColorBrush(4281670683U));
            dark.Add("BrushCardSelected", new ImmutableSolidColorBrush(4282004784U));
            dark.Add("BrushInput", new ImmutableSolidColorBrush(4281208924U));
            dark.Add("BrushBtnHover", new ImmutableSolidColorBrush(4282072393U));
            dark.Add("BrushBtnPressed", new ImmutableSolidColorBrush(4282400363U));
            dark.Add("BrushNavHover", new ImmutableSolidColorBrush(4280956999U));
            dark.Add("BrushNavActive", new ImmutableSolidColorBrush(4281670683U));
            dark.Add("BrushBadgeBg", new ImmutableSolidColorBrush(4284328447U));
            dark.Add("BrushStatCard", new ImmutableSolidColorBrush(4282005300U));
            dark.Add("BrushDocCard", new ImmutableSolidColorBrush(4282203168U));
            dark.Add("BrushMainCard", new ImmutableSolidColorBrush(4279045201U));
            dark.Add("BrushPreview", new ImmutableSolidColorBrush(4283012161U));
            dark.Add("BrushPreviewHost", new ImmutableSolidColorBrush(4283470661U));
            dark.Add("BrushPreviewInner", new ImmutableSolidColorBrush(2154186053U));
            dark.Add("BrushOverlay", new ImmutableSolidColorBrush(572662306U));
            dark.Add("BrushOverlayText", new ImmutableSolidColorBrush(4289375999U));
            dark.Add("BrushOverlayChip", new ImmutableSolidColorBrush(1979305189U));
            dark.Add("BrushOverlayChipText", new ImmutableSolidColorBrush(572662306U));
            dark.Add("BrushToast", new ImmutableSolidColorBrush(4281406242U));
            dark.Add("BrushPathButton", new ImmutableSolidColorBrush(4281406242U));
            dark.Add("BrushPathButtonText", new ImmutableSolidColorBrush(4282990251U));
            dark.Add("BrushPathButtonHover", new ImmutableSolidColorBrush(4281603419U));
            dark.Add("BrushPathButtonPressed", new ImmutableSolidColorBrush(4283012161U));
            dark.Add("BrushSettingsHeader", new ImmutableSolidColorBrush(4285957334U));
            dark.Add("BrushAccentGreen", new ImmutableSolidColorBrush(4278346054U));
            dark.Add("BrushAccentPurple", new ImmutableSolidColorBrush(4283673096U));
            dark.Add("BrushAccentBlue", new ImmutableSolidColorBrush(4278219226U));
            dark.Add("BrushAccentOrange", new ImmutableSolidColorBrush(4294432558U));
            dark.Add("BrushAccentYellow", new ImmutableSolidColorBrush(4294959532U));
            dark.Add("BrushAccentGreenStrong", new ImmutableSolidColorBrush(4280794725U));
            dark.Add("BrushAccentGreenHover", new ImmutableSolidColorBrush(4281797449U));
            dark.Add("BrushTextPrimary", new ImmutableSolidColorBrush(4294178045U));
            dark.Add("BrushTextSecondary", new ImmutableSolidColorBrush(4284507531U));
            dark.Add("BrushTextMuted", new ImmutableSolidColorBrush(4286150327U));
            dark.Add("BrushTextOnAccent", new ImmutableSolidColorBrush(4278348299U));
            dark.Add("BrushAccent", new ImmutableSolidColorBrush(4278232716U));
            dark.Add("BrushAccentHover", new ImmutableSolidColorBrush(4280991403U));
            dark.Add("BrushAccentLight", new ImmutableSolidColorBrush(855680652U));
            dark.Add("BrushBorderStrong", new ImmutableSolidColorBrush(4283782506U));
            dark.Add("BrushCardHover", new ImmutableSolidColorBrush(4281479740U));
            dark.Add("BrushTextCaption", new ImmutableSolidColorBrush(4288190112U));
            dark.Add("BrushThumb", new ImmutableSolidColorBrush(4283058776U));
            return dark;
        }
        
        private static ResourceDictionary CreateLightBrushes() {
            var light = new ResourceDictionary();
            light.Add("BrushBackground", new ImmutableSolidColorBrush(4293324019U));
            light.Add("BrushPanel", new ImmutableSolidColorBrush(4293847536U));
            light.Add("BrushPanelAlt", new ImmutableSolidColorBrush(4294897645U));
            light.Add("BrushBorder", new ImmutableSolidColorBrush(4293921213U));
            light.Add("BrushSidebar", new ImmutableSolidColorBrush(4294175215U));
            light.Add("BrushWindow", new ImmutableSolidColorBrush(4294506488U));
            light.Add("BrushCard", new ImmutableSolidColorBrush(4294768640U));
            light.Add("BrushCardSelected", new ImmutableSolidColorBrush(4293458672U));
            light.Add("BrushInput", new ImmutableSolidColorBrush(4294768640U));
            light.Add("BrushBtnHover", new ImmutableSolidColorBrush(4293326061U));
            light.Add("BrushBtnPressed", new ImmutableSolidColorBrush(4294897645U));
            light.Add("BrushNavHover", new ImmutableSolidColorBrush(4294045903U));
            light.Add("BrushNavActive", new ImmutableSolidColorBrush(4293921213U));
            light.Add("BrushBadgeBg", new ImmutableSolidColorBrush(4293456835U));
            light.Add("BrushStatCard", new ImmutableSolidColorBrush(4294768640U));
            light.Add("BrushDocCard", new ImmutableSolidColorBrush(4294506488U));
            light.Add("BrushMainCard", new ImmutableSolidColorBrush(4293717216U));
            light.Add("BrushPreview", new ImmutableSolidColorBrush(4293324019U));
            light.Add("BrushPreviewHost", new ImmutableSolidColorBrush(4291281373U));
            light.Add("BrushPreviewInner", new ImmutableSolidColorBrush(4294505951U));
            light.Add("BrushOverlay", new ImmutableSolidColorBrush(3170453102U));
            light.Add("BrushOverlayText", new ImmutableSolidColorBrush(4280693303U));
            light.Add("BrushOverlayChip", new ImmutableSolidColorBrush(3508871802U));
            light.Add("BrushOverlayChipText", new ImmutableSolidColorBrush(4280693303U));
            light.Add("BrushToast", new ImmutableSolidColorBrush(4293977556U));
            light.Add("BrushPathButton", new ImmutableSolidColorBrush(671505913U));
            light.Add("BrushPathButtonText", new ImmutableSolidColorBrush(4280231040U));
            light.Add("BrushPathButtonHover", new ImmutableSolidColorBrush(687478548U));
            light.Add("BrushPathButtonPressed", new ImmutableSolidColorBrush(687478548U));
            light.Add("BrushSettingsHeader", new ImmutableSolidColorBrush(3106693279U));
            light.Add("BrushAccentGreen", new ImmutableSolidColorBrush(4278346054U));
            light.Add("BrushAccentPurple", new ImmutableSolidColorBrush(4283673096U));
            light.Add("BrushAccentBlue", new ImmutableSolidColorBrush(4278219226U));
            light.Add("BrushAccentOrange", new ImmutableSolidColorBrush(4294432558U));
            light.Add("BrushAccentYellow", new ImmutableSolidColorBrush(4294959532U));
            light.Add("BrushAccentGreenStrong", new ImmutableSolidColorBrush(4280794725U));
            light.Add("BrushAccentGreenHover", new ImmutableSolidColorBrush(4281797449U));
            light.Add("BrushTextPrimary", new ImmutableSolidColorBrush(4278348025U));
            light.Add("BrushTextSecondary", new ImmutableSolidColorBrush(4282599249U));
            light.Add("BrushTextMuted", new ImmutableSolidColorBrush(4285164929U));
            light.Add("BrushTextOnAccent", new ImmutableSolidColorBrush(4278348025U));
            light.Add("BrushAccent", new ImmutableSolidColorBrush(4278225262U));
            light.Add("BrushAccentHover", new ImmutableSolidColorBrush(4278232716U));
            light.Add("BrushAccentLight", new ImmutableSolidColorBrush(570460526U));
            light.Add("BrushBorderStrong", new ImmutableSolidColorBrush(4290294440U));
            light.Add("BrushCardHover", new ImmutableSolidColorBrush(4294111210U));
            light.Add("BrushTextCaption", new ImmutableSolidColorBrush(4285229184U));
            light.Add("BrushThumb", new ImmutableSolidColorBrush(4291347128U));
            return light;
        }
    }
}
