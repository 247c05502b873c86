/*
 * A public class with no members.
 */
namespace Talverix.Core.Public
{
    public class TalverixMatchParticipant
    {
    }
}
