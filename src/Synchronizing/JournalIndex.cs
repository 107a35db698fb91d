/*
 * Declares an empty class in the CORE.Synchronizing namespace.
 */
namespace CORE.Synchronizing
{
    public class JournalIndex
    {
    }
}
