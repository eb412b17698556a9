// Stand-in for the CellSpacePartition library: its namespaces and RoundRobinID, which hands each new
// instance the next ID.
namespace CellSpacePartition { }

namespace CellSpacePartitionLib
{
    public class RoundRobinID
    {
        private static int g_iNextID;

        public int ID { get; private set; }

        public RoundRobinID()
        {
            ID = g_iNextID++;
        }
    }
}
