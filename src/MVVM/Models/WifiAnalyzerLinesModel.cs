/*
 * Holds one Wi-Fi analyzer line: Y values, integer X values, the access point and its SSID. The
 * constructor stores all four as passed, without copying the arrays.
 */
namespace Killer.MVVM.Models
{
    public class WifiAnalyzerLinesModel
    {
        public double[] Y;
        public int[] X;
        public AccessPointModel AccessPoint;
        public string SSID;

        public WifiAnalyzerLinesModel(double[] y, int[] x, AccessPointModel accessPoint, string sSID)
        {
            this.Y = y;
            this.X = x;
            this.AccessPoint = accessPoint;
            this.SSID = sSID;
        }
    }
}
