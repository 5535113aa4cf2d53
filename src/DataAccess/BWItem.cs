/*
 * Named up/down bandwidth counts tagged with a context value.
 */
namespace Killer.DataAccess
{
    public class BWItem<T>
    {
        public T context { get; set; }
        public string name { get; set; }
        public long up { get; set; }
        public long down { get; set; }
    }
}
