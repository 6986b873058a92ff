/*
 * Mangonel AI whose per-tick update does nothing.
 */
namespace V2
{
    public class MangonelAI : AI
    {
        public void UpdateTick(AIHost host, Context ctx)
        {
        }
    }
}
