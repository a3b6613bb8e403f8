using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using ReaderConfig.Core.Services;
using Xamarin.Forms;

namespace ReaderConfig.Views
{
    /// <summary>
    /// Shows and binds the properties and commands that its view model exposes: a switch for each
    /// setting, a picker for each choice, a button for each command, a list for each collection and
    /// a label for everything else, including the properties of a model that it holds. A list marks
    /// its selected item itself.
    /// </summary>
    public class ViewModelPage : LifeCyclePage
    {
        /// <param name="itemText">the property of a list item that its row shows</param>
        /// <param name="itemCommand">the command that a tap on a list item runs, after the item is selected</param>
        public ViewModelPage(string title, object viewModel, string itemText = null, string itemCommand = null)
        {
            Title = title;
            BindingContext = viewModel;
            this.itemText = itemText;
            this.itemCommand = itemCommand;
            var layout = new StackLayout();
            AddProperties(layout, viewModel.GetType(), "", false);
            Content = new ScrollView { Content = layout };
        }

        void AddProperties(StackLayout layout, Type type, string prefix, bool readOnly)
        {
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var propertyType = property.PropertyType;
                var path = prefix + property.Name;
                bool settable = !readOnly && property.SetMethod != null && property.SetMethod.IsPublic;

                if (typeof(ICommand).IsAssignableFrom(propertyType))
                {
                    if (property.Name != itemCommand)
                        layout.Children.Add(Bound(new Button { Text = property.Name.Replace("Command", "") }, Button.CommandProperty, path));
                }
                // IsAllowed is the user's consent to a reset; the other Is* and Update* flags are states.
                else if (propertyType == typeof(bool) && settable && (property.Name == "IsAllowed" || !property.Name.StartsWith("Is") && !property.Name.StartsWith("Update")))
                {
                    layout.Children.Add(new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { new Label { Text = property.Name }, Bound(new Switch(), Switch.IsToggledProperty, path) }
                    });
                }
                else if (propertyType.IsEnum && settable)
                {
                    layout.Children.Add(Bound(new Picker { Title = property.Name, ItemsSource = Enum.GetValues(propertyType) }, Picker.SelectedItemProperty, path));
                }
                else if (propertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(propertyType))
                {
                    layout.Children.Add(List(type, path));
                }
                else if (typeof(INotifyPropertyChanged).IsAssignableFrom(propertyType))
                {
                    AddProperties(layout, propertyType, path + ".", true);
                }
                else if (!property.Name.StartsWith("Selected"))
                {
                    if (property.Name == "IsBusy" || property.Name == "IsLoading")
                        layout.SetBinding(IsEnabledProperty, new Binding(path, converter: new InverseBool()));
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: property.Name + ": {0}"));
                    layout.Children.Add(label);
                }
                if (governedBy.TryGetValue(property.Name, out var flag))
                    layout.Children.Last().SetBinding(flag.Property, prefix + flag.Name);
            }
        }

        ListView List(Type type, string path)
        {
            var list = new ListView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new TextCell();
                    cell.SetBinding(TextCell.TextProperty, itemText);
                    return cell;
                })
            };
            list.SetBinding(ListView.ItemsSourceProperty, path);
            var selected = type.GetProperties().FirstOrDefault(p => p.Name.StartsWith("Selected"));
            if (selected != null)
                list.SetBinding(ListView.SelectedItemProperty, selected.Name, BindingMode.TwoWay);
            if (itemCommand != null)
                list.ItemTapped += (sender, e) => ((ICommand)type.GetProperty(itemCommand).GetValue(BindingContext)).Execute(null);
            return list;
        }

        static View Bound(View view, BindableProperty property, string path)
        {
            view.SetBinding(property, path);
            return view;
        }

        /// <summary>The flag that enables a control, or shows it while it holds.</summary>
        static readonly Dictionary<string, (string Name, BindableProperty Property)> governedBy = new Dictionary<string, (string, BindableProperty)>
        {
            ["DefaultCommand"] = ("IsAllowed", IsEnabledProperty),
            ["SetTimeCommand"] = ("IsSetTimeEnabled", IsEnabledProperty),
            ["BluetoothModeValue"] = ("IsBluetoothModeChangeEnabled", IsEnabledProperty),
            ["ChargeData"] = ("IsEPopLoqModeChangeSupported", IsVisibleProperty),
        };

        readonly string itemText;
        readonly string itemCommand;
    }
}
