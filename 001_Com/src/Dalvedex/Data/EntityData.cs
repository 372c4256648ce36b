/*
 * Empty class with only a parameterless constructor; holds no state.
 */
using System.Management;

namespace Com.Dalvedex.Data
{
    public class EntityData
    {
        public EntityData()
        {

        }
    }
}
