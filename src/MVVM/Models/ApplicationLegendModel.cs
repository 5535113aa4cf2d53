/*
 * Legend entry that pairs an application name with a line colour and a tick counter; ToString
 * returns the name.
 */
namespace Killer.MVVM.Models
{
    public class ApplicationLegendModel
    {
        public string Application { get; set; }
        public string LineColor { get; set; }
        public int TicksSinceUpdate { get; set; }

        public override string ToString()
	    {
            return this.Application;
	    }
    }
}
