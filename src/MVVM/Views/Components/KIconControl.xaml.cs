/*
 * Draws a named DrawingBrush from application resources as the canvas background, recoloured with
 * ForegroundBrush; a change to either dependency property reruns RecolorIcon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for KIconControl.xaml
    /// </summary>
    public partial class KIconControl : UserControl
    {
        public static readonly DependencyProperty IconBrushNameProperty =
          DependencyProperty.Register("IconBrushName", typeof(string), typeof(KIconControl), new PropertyMetadata(null, UpdateIcon));

        public static readonly DependencyProperty ForegroundBrushProperty =
         DependencyProperty.Register("ForegroundBrush", typeof(SolidColorBrush), typeof(KIconControl), new PropertyMetadata(null, UpdateIcon));

        /// <summary>
        /// Filled on the first recolour and then reused, so a later IconBrushName change does not
        /// load a different brush while this is non-null.
        /// </summary>
        public DrawingBrush IconBrush;

        public string IconBrushName
        {
            get { return (string)GetValue(IconBrushNameProperty); }
            set
            {
                SetValue(IconBrushNameProperty, value);
            }
        }
        public SolidColorBrush ForegroundBrush
        {
            get { return (SolidColorBrush)GetValue(ForegroundBrushProperty); }
            set
            {
                SetValue(ForegroundBrushProperty, value);
            }
        }

        public KIconControl()
        {
            InitializeComponent();
        }

        public void RecolorIcon()
        {
            if (this.IconBrush == null && this.IconBrushName != null)
            {
                // Clone gives this control its own copy, so recolouring does not touch the shared
                // resource; a missing key or a non-DrawingBrush resource gives null and throws
                // here.
                this.IconBrush = (Application.Current.Resources[this.IconBrushName] as DrawingBrush).Clone();

            }

            if (this.IconBrush != null)
            {
                // Assumes the drawing is a DrawingGroup; only its direct GeometryDrawing children
                // are recoloured, and nested groups keep their colours.
                foreach (var drawing in ((DrawingGroup)this.IconBrush.Drawing).Children)
                {
                    var geometryDrawing = drawing as GeometryDrawing;
                    if (geometryDrawing != null)
                    {
                        // A null ForegroundBrush leaves these geometries with no fill.
                        geometryDrawing.Brush = this.ForegroundBrush;
                    }
                }

                this.canvas.Background = this.IconBrush;
            }
            this.InvalidateVisual();
        }




        static void UpdateIcon(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as KIconControl).RecolorIcon();
        }

    }
}
