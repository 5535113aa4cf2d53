/*
 * An icon control that draws a vector shape through the SvgPath element from its markup. Setting
 * PathData parses text into a Geometry, setting GeometryData assigns a geometry group directly,
 * and setting Fill sets the path's brush. Each callback writes straight into SvgPath, so whichever
 * of PathData or GeometryData changed last decides the shape shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Killer.MVVM.Views.Components.Generic
{
    public partial class SvgIcon : UserControl
	{
		public static readonly DependencyProperty PathDataProperty = DependencyProperty.Register("PathData", typeof(string), typeof(SvgIcon), new PropertyMetadata(null, OnPathDataChangeCallback));

		public static readonly DependencyProperty GeometryDataProperty = DependencyProperty.Register("GeometryData", typeof(GeometryGroup), typeof(SvgIcon), new PropertyMetadata(null, OnGeometryDataChangeCallback));

		public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(SvgIcon), new PropertyMetadata(null, OnFillChangeCallback));

		public string PathData
		{
			get
			{
				return (string)GetValue(PathDataProperty);
			}
			set
			{
				SetValue(PathDataProperty, value);
			}
		}

		public GeometryGroup GeometryData
		{
			get
			{
				return (GeometryGroup)GetValue(GeometryDataProperty);
			}
			set
			{
				SetValue(GeometryDataProperty, value);
			}
		}

		public Brush Fill
		{
			get
			{
				return (Brush)GetValue(FillProperty);
			}
			set
			{
				SetValue(FillProperty, value);
			}
		}

		public SvgIcon()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Geometry.Parse reads path markup text such as "M0,0 L10,10 Z" and throws on malformed
		/// text. The callback runs only when the value actually changes.
		/// </summary>
		private static void OnPathDataChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as SvgIcon).SvgPath.Data = Geometry.Parse(e.NewValue as string);
		}

		/// <summary>
		/// Replaces any shape that was set earlier through PathData.
		/// </summary>
		private static void OnGeometryDataChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as SvgIcon).SvgPath.Data = (e.NewValue as GeometryGroup);
		}

		/// <summary>
		/// The brush is applied to the path itself, not to the control's own Background or
		/// Foreground.
		/// </summary>
		private static void OnFillChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as SvgIcon).SvgPath.Fill = (e.NewValue as Brush);
		}
	}
}
