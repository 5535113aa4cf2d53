/*
 * Holds one service's name, priority, category, description, state and paused flag. ToString fills
 * {Name}, {Description} and {Paused} in a narrator template.
 */
namespace Killer.MVVM.Models
{
    public class GameFastServiceModel
    {
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }
        public int Priority { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public KillerNetworkServiceLib.ServiceState ServiceState { get; set; }
        public bool IsPaused { get; set; }

        public override string ToString()
        {
            // IsPaused is inserted as its bool text, "True" or "False".
            return KStringDB.KStringDB.Narrator_GameFastServiceItem
                .Replace("{Name}", DisplayName)
                .Replace("{Description}", Description)
                .Replace("{Paused}", IsPaused.ToString());
        }
    }
}
