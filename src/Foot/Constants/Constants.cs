/*
 * Key strings for equipment slots and player stats; FootApp passes the Slots values to slots.set
 * and Stats.Level to stats.set.
 */
namespace Foot.Constants
{
    public static class Slots
    {
        public static readonly string Character = "character";
        public static readonly string Ball = "ball";
        public static readonly string Shoes = "shoe";
    }

    public static class Stats
    {
        public static string Level = "level";
        public static readonly string BestDistance = "best_distance";
        public static readonly string LastAppSessionTime = "last_app_session_time";
    }
}
