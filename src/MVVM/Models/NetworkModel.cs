/*
 * Plain data holder for a network's name, hours, traffic and score.
 */
namespace Killer.MVVM.Models
{
    public class NetworkModel
    {
        public string Name { get; set; }
        public int Hours { get; set; }
        public double Traffic { get; set; }
        public int Score { get; set; }
    }
}
