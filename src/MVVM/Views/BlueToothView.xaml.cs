/*
 * Code-behind for the Bluetooth device list. Each card's DataContext is a BluetoothModelWrapper,
 * whose IsEditing flag switches the card into rename mode. _lastEditedTextBox remembers the edit
 * box most recently shown. Save and Close read or reset that box, and showing another card's box
 * cancels the earlier edit by restoring its device name. Enter and Escape in a box commit or
 * cancel straight from the keyboard, and the remaining buttons open the system control panel page
 * or a card's context menu.
 */
using Killer.MVVM.ViewModels;
using System.Windows.Controls;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using UIUtils;
using static Killer.MVVM.ViewModels.BlueToothViewModel;

namespace Killer.MVVM.Views
{

    /// <summary>
    /// Interaction logic for BlueToothView.xaml
    /// </summary>
    public partial class BlueToothView : UserControl
    {
        public BlueToothView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is set only in TextBox_IsVisibleChanged, so Save and Close depend on an edit box
        /// having become visible first.
        /// </summary>
        private TextBox _lastEditedTextBox;

        /// <summary>
        /// Open system bluetooth devices and printers control panel page
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Runs control with the bthProps.cpl applet through the shell.
            Process.Start(new ProcessStartInfo("control", "bthProps.cpl") { UseShellExecute = true });
        }

        /// <summary>
        /// The sender's DataContext must be a BluetoothModelWrapper; its IsEditing flag switches
        /// the card between editing and display.
        /// </summary>
        private void ToggleEdit(object sender, bool isEditing)
        {
            (((sender as Control).DataContext) as BluetoothModelWrapper).IsEditing = isEditing;
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleEdit(sender, true);
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // The card leaves edit mode before its device name is reset.
            ToggleEdit(sender, false);
            if (sender is Control card)
            {
                ((card.DataContext) as BluetoothModelWrapper).Device.ResetName();
            }
        }

        /// <summary>
        /// For when the user has an unsaved change and navigates away from the page on it - fallsback to old name
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleEdit(sender, false);

            // Discards the typed text by restoring the device's stored name.
            var model = (BluetoothModelWrapper)_lastEditedTextBox.DataContext;
            _lastEditedTextBox.Text = model.Device.DeviceName;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleEdit(sender, false);
            // The new name comes from the last edit box made visible. The device that gets renamed
            // is the one in the clicked control's DataContext.
            var name = _lastEditedTextBox.Text;

            if (sender is Control card)
            {
                ((card.DataContext) as BluetoothModelWrapper).Device.UpdateName(name);
            }
        }

        /// <summary>
        /// With Escape - fallback to prior name
        /// With Enter  - Attempt to update with a new name if possible
        /// </summary>
        private void EditTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (((sender as TextBox)?.DataContext as BluetoothModelWrapper) is { } model)
            {
                if (e.Key == Key.Return)
                {
                    model.IsEditing = false;
                    // Enter commits the box text. Setting Handled keeps the key from travelling
                    // further.
                    model.Device.UpdateName((sender as TextBox).Text);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    // Escape leaves edit mode and restores the stored name, discarding the typed
                    // text.
                    model.IsEditing = false;
                    (sender as TextBox).Text = model.Device.DeviceName;
                    e.Handled = true;
                }
            }
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Control card && card.ContextMenu != null)
            {
                // Anchors the menu directly below the clicked control.
                card.ContextMenu.PlacementTarget = card;
                card.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                card.ContextMenu.IsOpen = true;
            }
        }

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the textbox has just been made visible set it to have current focus
            //https://docs.microsoft.com/en-us/dotnet/api/system.windows.dependencypropertychangedeventargs.newvalue?view=net-5.0#system-windows-dependencypropertychangedeventargs-newvalue
            try
            {
                if (e.NewValue is Boolean && (bool)e.NewValue && sender is TextBox)
                {
                    TextBox textBox = sender as TextBox;

                    // When a different box was being edited, its edit is cancelled and its text
                    // restored, so only the latest card stays in edit mode.
                    if (_lastEditedTextBox != null && _lastEditedTextBox != textBox && _lastEditedTextBox.DataContext.GetType() == typeof(BluetoothModelWrapper))
                    {
                        var model = (BluetoothModelWrapper)_lastEditedTextBox.DataContext;
                        model.IsEditing = false;
                        _lastEditedTextBox.Text = model.Device.DeviceName;
                    }

                    _lastEditedTextBox = textBox;

                    // Focus moves to the box and the caret goes to the end, so for "Headset" the
                    // caret sits at 7 and typing appends.
                    System.Windows.Input.Keyboard.Focus(textBox);
                    textBox.SelectionStart = textBox.Text.Length;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the visibility change itself still
                // goes ahead.
                StaticLogger.logger.SendError("Exception occured in Bluetooth TextBox_IsVisiblieChanged - " + ex.Message);
            }
        }
    }
}
