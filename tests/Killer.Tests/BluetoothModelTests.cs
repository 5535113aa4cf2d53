using Killer.MVVM.Models;
using Xunit;

namespace Killer.Tests
{
    public class BluetoothModelTests
    {
        [Theory]
        [InlineData("961", "KeyboardDrawingBrush")]
        // Class of device 0x240404: audio service bits 21 and 18, major class audio (bit 10).
        [InlineData("2360324", "HeadSetDrawingBrush")]
        [InlineData("not a class", "QuestionDrawingBrush")]
        public void DeviceClassPicksTheTypeIcon(string type, string icon)
        {
            var device = new BluetoothModel();

            device.updateType(type);

            Assert.Equal(icon, device.TypeIconName);
        }
    }
}
