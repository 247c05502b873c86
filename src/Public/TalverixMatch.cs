/*
 * Holds a match's address, id, participant list and extra message in readonly fields that are
 * filled once by an internal constructor.
 */
using System.Collections.Generic;

namespace Talverix.Core.Public
{
    public struct TalverixMatch
    {
        public readonly IList<TalverixMatchParticipant> MatchParticipants;
        public readonly string Address;
        public readonly string MatchId;
        public readonly string ExtraMessage;

        internal TalverixMatch(string address, string matchId, IList<TalverixMatchParticipant> matchParticipants,string extraMessage)
        {
            // Keeps the caller's list reference uncopied, so changes to that list still show here
            // despite readonly.
            MatchParticipants = matchParticipants;
            Address = address;
            MatchId = matchId;
            ExtraMessage = extraMessage;
        }
    }
}
