/*
 * Code-behind for the Wi-Fi analyzer page, which shows a chart of access points by channel and
 * signal strength, a list of the same access points, and a details popup for one of them. The
 * constructor builds an IntelligenceEngineViewModel as data context and subscribes to
 * Globals.APTable changes and to main-window moves. The list view, popup, chart and band radio
 * buttons are captured in their Loaded handlers, so those fields stay null until then. A chart
 * click or a list selection picks an access point, selects it in the view model and opens the
 * popup at that point's chart position, and unloading removes both subscriptions and disposes the
 * view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Killer.DataAccess;
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView.WPF;
using UIUtils;


namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for WiFiAnalyzerView.xaml
    /// </summary>
    public partial class WiFiAnalyzerView : UserControl
    {
        private int lineCount;
        private ListView _accessPointsListView;
        private Popup _AccessPointPopup;
        private CartesianChart _wifiAnalyzerChart;
        private Window _mainWindow;
        private RadioButton rbBand24, rbBand5, rbBand6;
        /// <summary>
        /// Access point the open popup is anchored to. ShowModal sets it, HideModal clears it, and
        /// MainWindow_LocationChanged reads it to place the popup again.
        /// </summary>
        private AccessPointModel _popupAccessPoint;

        public List<WifiAnalyzerLinesModel> LinesData = new List<WifiAnalyzerLinesModel>();
        public IntelligenceEngineViewModel Data
        {
            get;
            set;
        }
        
        /// <summary>
        /// True while ShowModal has the popup open; ShowModal closes the popup first when this is
        /// already set.
        /// </summary>
        private bool ModalOpen
        {
            get;
            set;
        }

        private AccessPointModel SelectedAccessPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Position of the shown access point in the list view's items, or -1 when it is not among
        /// them. UpdateDataContext indexes with this value.
        /// </summary>
        private int SelectedIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Initialisiert das WiFi-Analyzer-Ansichts-Objekt.
        /// </summary>
        public WiFiAnalyzerView()
        {
            InitializeComponent();

            Data = new IntelligenceEngineViewModel();
            DataContext = Data;

            LinesData = new List<WifiAnalyzerLinesModel>();

            // Fills the filtered list before the list view binds to it in ListView_Loaded.
            Data.UpdateFilteredAccessPointsList();

            Globals.APTable.PropertyChanged += APTable_PropertyChanged;

            if (_mainWindow == null)
            {
                // MainWindow may be null, in which case the popup is not moved along with the
                // window.
                _mainWindow = System.Windows.Application.Current.MainWindow;
                if (_mainWindow != null) _mainWindow.LocationChanged += MainWindow_LocationChanged;
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn ein Mausklick im Diagramm auftritt. Berechnet die Daten-Koordinaten des Klicks und wählt den nächstgelegenen Zugangspunkt aus.
        /// </summary>
        private void Chart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any failure in mapping the click or selecting an access point is logged rather than
            // thrown out of the mouse event.
            try
            {
                var chart = (CartesianChart)sender;
                var point = e.GetPosition(chart);
                var canvasPoint = new LvcPointD(point.X, point.Y);
                // ScalePixelsToData turns the click's pixels into channel (X) and signal strength
                // (Y) on the chart's axes.
                var dataPoint = chart.ScalePixelsToData(canvasPoint);
                SelectNearestAccessPoint(dataPoint.X, dataPoint.Y);
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError($"Exception in WifiAnalyzer MouseDown: {ex.Message}");
            }
        }

        /// <summary>
        /// Wählt den Zugangspunkt aus, der dem Klick am nächsten liegt (Kanal-Distanz, dann Signalstärke).
        /// </summary>
        /// <param name="x">X-Koordinate in Daten-Einheiten (Kanal). Falls null, wird der stärkste Zugangspunkt gewählt.</param>
        /// <param name="y">Y-Koordinate in Daten-Einheiten (Signalstärke). Falls null, wird der stärkste Zugangspunkt gewählt.</param>
        private void SelectNearestAccessPoint(double? x = null, double? y = null)
        {
            // Ensure the list is updated
            Data.UpdateFilteredAccessPointsList();
            // An empty filtered list ends the method here, leaving the selection and the popup
            // unchanged.
            if (Data.FilteredAccessPointsList.Count == 0) return;

            AccessPointModel nearestPoint = null;

            // Example: a click maps to channel 6.4 and -55, with access points on channel 6 at -50
            // and -70 and on channel 11 at -40. Both channel 6 points share the smallest channel
            // distance, 0.4. Their signal distances of 5 and 15 then pick the one at -50. When
            // signal distances are equal, the earlier point in list order wins.
            if (x != null && y != null)
            {
                // Select points closest in channel X
                var minXDist = Data.FilteredAccessPointsList.Min(ap => Math.Abs(ap.intChannel - x.Value));
                var closestChannelPoints = Data.FilteredAccessPointsList.Where(ap => Math.Abs(ap.intChannel - x.Value) == minXDist).ToList();

                if (closestChannelPoints.Count == 1)
                {
                    nearestPoint = closestChannelPoints[0];
                }
                else
                {
                    // Select point with closest onscreen Y position
                    var minYDist = closestChannelPoints.Min(ap => Math.Abs(ap.SignalStrength - y.Value));
                    nearestPoint = closestChannelPoints.First(ap => Math.Abs(ap.SignalStrength - y.Value) == minYDist);
                }
            }
            else
            {
                // Select the strongest AP
                nearestPoint = Data.FilteredAccessPointsList.OrderByDescending(ap => ap.SignalStrength).FirstOrDefault();
            }

            if (nearestPoint != null)
            {
                // The selection is set here and again inside ShowModal, both times through the
                // view model.
                Data.SetSelectedAccessPoint(nearestPoint);
                ShowModal(nearestPoint);
            }
        }

        /// <summary>
        /// Handles property change events from Globals.APTable.
        /// Updates the chart when WifiAnalyzerBandConfig or IsWifiAnalyzer_AuthOnlyEnabled changes,
        /// and when the filtered collection changes.
        /// </summary>
        private void APTable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A band or auth-only filter change redraws the chart and hides the popup, since the
            // anchored access point may have left the chart or moved.
            if (e.PropertyName == "WifiAnalyzerBandConfig" || e.PropertyName == "IsWifiAnalyzer_AuthOnlyEnabled")
            {
                // Dispatcher.Invoke runs the chart and popup work on the UI thread, whichever
                // thread raised the event.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        _wifiAnalyzerChart.CoreChart.Update();
                    }
                    catch (Exception ex)
                    {
                        StaticLogger.logger.SendError($"Exception in FilteredCollChanged - Chart Update: {ex.Message}");
                    }
                    // This call sits outside the try, so the popup is hidden even when the redraw
                    // fails.
                    HideModal();
                });
            }
            // A change in the filtered collection only redraws the chart; an open popup stays
            // where it is.
            if (e.PropertyName == "FilteredCollChanged")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        _wifiAnalyzerChart.CoreChart.Update();
                    }
                    catch (Exception ex)
                    {
                        StaticLogger.logger.SendError($"Exception in FilteredCollChanged - Chart Update: {ex.Message}");
                    }
                });
            }
        }

        /// <summary>
        /// Zeigt das Popup für den ausgewählten Zugangspunkt an.
        /// </summary>
        /// <param name="dataPoint">Zugangspunkt, für den das Popup angezeigt werden soll.</param>
        private void ShowModal(AccessPointModel dataPoint)
        {
            Data.SetSelectedAccessPoint(dataPoint);
            // IndexOf returns -1 when the access point is not in the list view's items.
            SelectedIndex = _accessPointsListView.Items.IndexOf(dataPoint);

            // If the popup has not loaded yet, only the selection is updated.
            if (_AccessPointPopup != null)
            {
                if (ModalOpen)
                {
                    // An open popup is closed first, so that it opens again at the new access
                    // point's position.
                    HideModal();
                }

                ModalOpen = true;

                if (_wifiAnalyzerChart != null && _AccessPointPopup != null)
                {
                    var dataPointCoords = new LvcPointD(dataPoint.intChannel, dataPoint.SignalStrength);
                    // The access point's data coordinates are mapped back to chart pixels, and the
                    // popup is offset by those pixels from the chart, 40 pixels below the point.
                    // Example: a point drawn at (120, 80) opens the popup at offsets (120, 120).
                    var screenPoint = _wifiAnalyzerChart.ScaleDataToPixels(dataPointCoords);

                    _AccessPointPopup.PlacementTarget = _wifiAnalyzerChart;
                    _AccessPointPopup.HorizontalOffset = screenPoint.X;
                    _AccessPointPopup.VerticalOffset = screenPoint.Y + 40;

                    _popupAccessPoint = dataPoint;
                    _AccessPointPopup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Hides the AP popup and clears its content.
        /// </summary>
        private void HideModal()
        {
            ModalOpen = false;
            _AccessPointPopup.IsOpen = false;
            _popupAccessPoint = null;
        }

        /// <summary>
        /// A Popup is a separate window and does not follow the main window when it moves, so its
        /// position is refreshed here.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Update the popup position when the main window is moved
            if (_AccessPointPopup != null && _AccessPointPopup.IsOpen && _popupAccessPoint != null && _wifiAnalyzerChart != null)
            {
                var dataPointCoords = new LvcPointD(_popupAccessPoint.intChannel, _popupAccessPoint.SignalStrength);
                var screenPoint = _wifiAnalyzerChart.ScaleDataToPixels(dataPointCoords);

                // Temporärer Offset-Änderung, damit WPF die Position des Popups aktualisiert:
                _AccessPointPopup.HorizontalOffset = screenPoint.X + 1;
                // Assigning an unchanged value raises no property change. The offsets are
                // therefore nudged by one pixel and then set back, which makes the popup work out
                // its place again at the moved window.
                _AccessPointPopup.VerticalOffset = screenPoint.Y + 41;

                // Und wieder zurücksetzen:
                _AccessPointPopup.HorizontalOffset = screenPoint.X;
                _AccessPointPopup.VerticalOffset = screenPoint.Y + 40;
            }
        }

        /// <summary>
        /// SelectionChanged-Handler für die Zugangspunkt-Liste. Setzt den ausgewählten Zugangspunkt in den Daten und zeigt das Popup im Diagramm.
        /// </summary>
        private void AccessPointsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Clearing ModalOpen makes ShowModal skip HideModal, so the popup is moved to the
                // new access point without being closed first.
                ModalOpen = false;
                // A cleared selection, or an item that is not an AccessPointModel, gives null
                // here. If the view model then holds no access point, the popup is left as it is.
                Data.SetSelectedAccessPoint(_accessPointsListView.SelectedItem as AccessPointModel);

                if (Data.SelectedAccessPoint != null)
                {
                    ShowModal(Data.SelectedAccessPoint);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError($"Exception in AccessPointsListView_SelectionChanged - {ex.Message}");
            }
        }

        /// <summary>
        /// Schließt das AP-Popup über den Button.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            HideModal();
        }

        private void UpdateDataContext()
        {
            // SelectedIndex must be a valid index into the list view's items, as set by ShowModal.
            // Setting SelectedItem can raise SelectionChanged, which shows the popup for that
            // item.
            _accessPointsListView.SelectedItem = _accessPointsListView.Items[SelectedIndex];
            _accessPointsListView.ScrollIntoView(_accessPointsListView.Items[SelectedIndex]);
            SelectedAccessPoint = _accessPointsListView.Items[SelectedIndex] as AccessPointModel;
            Data.SetSelectedAccessPoint(SelectedAccessPoint);
        }

        private void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            _accessPointsListView = (ListView)sender;
            // The list and the chart click share the view model's filtered list, so ShowModal's
            // IndexOf finds an access point that was picked on the chart.
            _accessPointsListView.ItemsSource = Data.FilteredAccessPointsList;
        }

        private void RBBand24_Loaded(object sender, RoutedEventArgs e)
        {
            rbBand24 = sender as RadioButton;
        }
        private void RBBand5_Loaded(object sender, RoutedEventArgs e)
        {
            rbBand5 = sender as RadioButton;
        }
        private void RBBand6_Loaded(object sender, RoutedEventArgs e)
        {
            rbBand6 = sender as RadioButton;
        }

        /// <summary>
        /// Globals.APTable outlives this view, so its handler is removed on unload. Otherwise the
        /// view would stay referenced and keep redrawing a chart that is no longer shown.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // unregister handlers
            Globals.APTable.PropertyChanged -= APTable_PropertyChanged;
            if (_mainWindow != null)
            {
                _mainWindow.LocationChanged -= MainWindow_LocationChanged;
            }
            // The exact type is compared, so only an IntelligenceEngineViewModel itself is
            // disposed here, not a subclass of it.
            if (this.DataContext != null && this.DataContext.GetType() == typeof(IntelligenceEngineViewModel))
            {
                ((IntelligenceEngineViewModel)this.DataContext).Dispose();
            }
        }

        private void Popup_Loaded(object sender, RoutedEventArgs e)
        {
            // Until this runs the popup field is null, and ShowModal only updates the selection.
            _AccessPointPopup = (Popup)sender;
        }

        private void CartesianChart_Loaded(object sender, RoutedEventArgs e)
        {
            // The chart reference is needed to place the popup and to redraw when filters change.
            _wifiAnalyzerChart = (CartesianChart)sender;
        }
    }
}
