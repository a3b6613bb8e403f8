/*
 * Builds the code-lengths page in code and binds it to a GetLengthsViewModel. The page has four
 * mode buttons that run SetModeCommand with a short mode code, two length rows and an OK button.
 * Each mode button binds its FontAttributes to the view model's Mode through BoldIfEqual, with its
 * own index as the converter parameter. As a LifeCyclePage, it also tells the view model when it
 * appears and disappears.
 */
using Common.ViewModels;
using ReaderConfig.Core.Services;
using Xamarin.Forms;

namespace ReaderConfig.Views
{
    /// <summary>
    /// Chooses how a code's lengths are limited and sets them; the chosen mode is shown in bold.
    /// </summary>
    public class GetLengthsPage : LifeCyclePage
    {
        public GetLengthsPage(GetLengthsViewModel viewModel)
        {
            BindingContext = viewModel;
            this.SetBinding(TitleProperty, "Title");
            var title = new Label();
            title.SetBinding(Label.TextProperty, "Title");
            var layout = new StackLayout { Children = { title } };

            // The parameters follow the order of CodeLengths.LengthOptions.
            string[,] modes = { { "One Discrete Length", "ODL" }, { "Two Discrete Lengths", "TDL" }, { "Length Within Range", "LWR" }, { "Any Length", "ANY" } };
            // GetLength(0) is the row count, four. For mode 2 the button reads "Length Within
            // Range", sends "LWR" to the command and passes "2" to the converter.
            for (int mode = 0; mode < modes.GetLength(0); mode++)
            {
                var button = new Button { Text = modes[mode, 0], CommandParameter = modes[mode, 1] };
                button.SetBinding(Button.CommandProperty, "SetModeCommand");
                button.SetBinding(Button.FontAttributesProperty, new Binding("Mode", converter: new BoldIfEqual(), converterParameter: mode.ToString()));
                layout.Children.Add(button);
            }

            layout.Children.Add(Length("Length1", "L1Enabled", "L1Minimum", "L1Maximum"));
            layout.Children.Add(Length("Length2", "L2Enabled", "L2Minimum", "L2Maximum"));
            var ok = new Button { Text = "OK" };
            ok.SetBinding(Button.CommandProperty, "OKCommand");
            layout.Children.Add(ok);
            Content = layout;
        }

        /// <summary>
        /// Builds one row: a range label and a numeric entry. The entry is bound to the property
        /// named by length, which is also its placeholder. The entry is enabled by the enabled
        /// flag.
        /// </summary>
        static View Length(string length, string enabled, string minimum, string maximum)
        {
            var range = new Label();
            // With L1Minimum 1 and L1Maximum 55, the label reads "Length1 (1 to 55)".
            range.SetBinding(Label.TextProperty, new MultiBinding
            {
                Bindings = { new Binding(minimum), new Binding(maximum) },
                StringFormat = length + " ({0} to {1})"
            });
            var entry = new Entry { Placeholder = length, Keyboard = Keyboard.Numeric };
            // Entry.Text binds two-way by default, so a typed length goes straight into the view
            // model.
            entry.SetBinding(Entry.TextProperty, length);
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { range, entry } };
            // Only the entry follows the flag; the range label stays enabled.
            entry.SetBinding(IsEnabledProperty, enabled);
            return row;
        }
    }
}
