using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.Analytical.FirmwareUpdate;
using GCFirmwareUpdate;
using Tests.Plugin990;
using Tests.Cli;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// Dialogs scans Application.OpenForms, which holds every form in the process. If GUI tests ran
    /// in parallel, one test's watcher could answer another test's dialogs.
    /// </summary>
    [CollectionDefinition("Gui", DisableParallelization = true)]
    public class GuiCollection
    {
    }

    /// <summary>
    /// The desktop program's main window under Xvfb, with the catalogue Instruments.xml beside it.
    /// </summary>
    [Collection("Gui")]
    public class DesktopTests
    {
        /// <summary>
        /// The cast throws when the top panel is the firmware control and not a SelectionPanel, so
        /// call this only while a selection panel is on top.
        /// </summary>
        private static SelectionPanel Top(MainWindow window) => (SelectionPanel)window.Panels.Peek();

        [Fact]
        public void HomeTilesOpenTheirCategoryPanelsFromTheCatalogue()
        {
            using (var window = new MainWindow())
            {
                Assert.False(window.Field<Button>("btnBack").Visible);
                // Each entry holds the home tile field, the title of the panel it opens and the
                // number of tiles the catalogue gives that category.
                foreach (var (tile, title, tiles) in new[] { ("gcPB", "GC", 1), ("hsPB", "HS", 0), ("wbOther", "Other", 0) })
                {
                    window.Click(tile);
                    Assert.Equal(title, Top(window).DisplayText);
                    Assert.Equal(tiles, Gui.Tiles(Top(window)));
                    // Home empties the stack, so each category opens alone and not on top of the
                    // previous one.
                    window.Click("btnHome");
                }
            }
        }

        [Fact]
        public void The990TileOpensTheFirmwareControlWithItsTitleAndImage()
        {
            using (var window = new MainWindow())
            {
                window.Click("gcPB");
                // The image is taken from the tile before the click. Assert.Same then proves the
                // control gets that same Image object, not a copy loaded again.
                var tileImage = Gui.Find<NavigationPictureBox>(Top(window), "990 Micro GC").Image;
                window.ClickTile("990 Micro GC");

                var control = Assert.IsType<FirmwareUpdateControl990>(window.Panels.Peek());
                Assert.Equal("990 Micro GC Firmware Update", control.TitleText);
                Assert.Equal("990 Micro GC", control.InstrumentType);
                Assert.Same(tileImage, control.InstrumentImage);
                Assert.True(control.Visible);
            }
        }

        [Fact]
        public void BackPopsOnePanelAndHidesOnTheLast_HomePopsAll()
        {
            using (var window = new MainWindow())
            {
                window.Click("gcPB");
                window.ClickTile("990 Micro GC");
                Assert.Equal(2, window.Panels.Count);
                Assert.True(window.Field<Button>("btnBack").Visible);

                window.Click("btnBack");
                // One Back pops only the firmware control. The back button stays visible while a
                // panel remains and hides only once the stack is empty.
                Assert.IsType<SelectionPanel>(window.Panels.Single());
                Assert.True(window.Field<Button>("btnBack").Visible);
                window.Click("btnBack");
                Assert.Empty(window.Panels);
                Assert.False(window.Field<Button>("btnBack").Visible);

                window.Click("gcPB");
                window.ClickTile("990 Micro GC");
                window.Click("btnHome");
                Assert.Empty(window.Panels);
                // Home must also take the panels' controls out of panel1, not only empty the
                // stack.
                Assert.False(window.Field<Control>("panel1").Controls.OfType<UserControl>().Any());
            }
        }

        [Fact]
        public void TheHelpPictureOpensTheAboutBox()
        {
            using (var window = new MainWindow())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                window.Click("pbHelp");
                // This is the About box as Dialogs records it: its title, ": ", then its label
                // texts joined by spaces.
                Assert.Equal("About GC Firmware Update Tool: GC Firmware Update Tool Version 1.0.0.0", dialogs.All);
            }
        }

        [Fact]
        public void ClosingWhileConnectedAsksAndNoKeepsTheWindowOpen()
        {
            using (var window = new MainWindow())
            using (var dialogs = new Dialogs(DialogResult.No))
            {
                Gc990.UseKey();
                Gc990.RebootToGolden(0);
                window.Click("gcPB");
                window.ClickTile("990 Micro GC");
                var control = (FirmwareUpdateControl990)window.Panels.Peek();
                control.InstrumentAddress = Instrument.Address;
                Gui.Find<Button>(control, "connectButton").PerformClick();

                // The close asks first. The watcher thread answers No, and the window stays open.
                window.Form.Close();
                Assert.Contains("Firmware update in progress: A firmware update may be in progress.", dialogs.All);
                Assert.True(window.Form.Visible);

                // Answer is read as each dialog is answered, so this change applies only to the
                // next one.
                dialogs.Answer = DialogResult.Yes;
                window.Form.Close();
                Assert.False(window.Form.Visible);
            }
        }

        [Theory]
        [InlineData("de-AT", "Mikro-GC")]
        [InlineData("fr-FR", "Micro GC")]
        [InlineData("ja-JP", "")]
        public void DisplayNamesFollowTheCultureThenItsParentThenEnglish(string culture, string shown)
        {
            // The German name is always present. For ja-JP the en-US name is left out. So de-AT
            // falls back to its parent "de", fr-FR falls back to English, and ja-JP finds neither
            // and shows "".
            var names = new List<InstrumentTypesInstrumentTypeDisplayname>
            {
                new InstrumentTypesInstrumentTypeDisplayname { language = "de", value = "Mikro-GC" },
            };
            if (culture != "ja-JP")
            {
                names.Add(new InstrumentTypesInstrumentTypeDisplayname { language = "en-US", value = "Micro GC" });
            }

            // Saved before anything changes it. The UI culture belongs to the thread, and a
            // changed one would leak into later tests on this thread.
            var previous = Thread.CurrentThread.CurrentUICulture;
            using (var window = new MainWindow())
            {
                // The catalogue list is replaced after the window is built. This works because the
                // panel reads it only when the tile is clicked.
                var types = window.Field<List<InstrumentTypesInstrumentType>>("m_instrumentTypes");
                types.Clear();
                types.Add(new InstrumentTypesInstrumentType { category = "GC", image = "none.png", displaynames = names.ToArray() });
                try
                {
                    // Set only around the click, because that is when the display name is chosen.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                    window.Click("gcPB");
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = previous;
                }

                Assert.Equal(shown, Gui.All<NavigationPictureBox>(Top(window)).Single().Name);
            }
        }

        [Fact]
        public void GcAndHsTakeTheirCategoryExactlyAndOtherTakesTheRest()
        {
            using (var window = new MainWindow())
            {
                var types = window.Field<List<InstrumentTypesInstrumentType>>("m_instrumentTypes");
                types.Clear();
                // Only exact "GC" and "HS" reach their own tiles. Lowercase "gc", null and "LC"
                // all fall to Other, so the match is case-sensitive and a null category is
                // accepted.
                foreach (var category in new[] { "GC", "HS", "gc", null, "LC" })
                {
                    types.Add(new InstrumentTypesInstrumentType
                    {
                        category = category,
                        image = "none.png",
                        displaynames = new[] { new InstrumentTypesInstrumentTypeDisplayname { language = "en", value = "type " + category } },
                    });
                }

                var shown = new Dictionary<string, string>();
                foreach (var tile in new[] { "gcPB", "hsPB", "wbOther" })
                {
                    window.Click(tile);
                    shown[tile] = string.Join(",", Gui.All<NavigationPictureBox>(Top(window)).Select(box => box.Name));
                    window.Click("btnHome");
                }

                Assert.Equal("type GC", shown["gcPB"]);
                Assert.Equal("type HS", shown["hsPB"]);
                // Tiles keep list order. The null category shows as "type " because concatenating
                // null adds nothing.
                Assert.Equal("type gc,type ,type LC", shown["wbOther"]);
            }
        }
    }
}
