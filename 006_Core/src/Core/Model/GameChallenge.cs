/*
 * Maps a SQLite row for a game challenge between a sender and a receiver, holding scores, state,
 * winner, expiration and location strings. The challenge id and game id are stored in encoded form
 * and decoded by JsonUtils when read.
 */
using System;
using Gartevia;
using SQLite;

namespace Core.Model
{
    public class GameChallenge
    {
        public const string TABLE = "GameChallenge";

        [AutoIncrement, PrimaryKey]
        public long Id { get; set; }

        /// <summary>
        /// Deserialized anew on each read and excluded from the table, so changing the returned
        /// object does not change the row; only EncodedChallengeId is persisted.
        /// </summary>
        [IgnoreColumn]
        public LDGameChallengeId ChallengeId { get { return JsonUtils.DeserializeObject<LDGameChallengeId>(EncodedChallengeId); } }

        [SecondaryKey]
        public string EncodedChallengeId { get; set; }

        [SecondaryKeyQuickIndex]
        public long ShortHash { get; set; }

        /// <summary>
        /// Like ChallengeId, this is decoded from EncodedGameId on every access and is not stored
        /// as a column.
        /// </summary>
        [IgnoreColumn]
        public LDItemId GameId { get { return JsonUtils.DeserializeObject<LDItemId>(EncodedGameId); } }

        public byte[] EncodedGameId { get; set; }
        public MatchState State { get; set; }

        public MatchWinner Winner { get; set; }

        public String Data { get; set; }

        public String SenderId { get; set; }
        public long SenderScore { get; set; }
        public String ReceiverId { get; set; }
        public long ReceiverScore { get; set; }
        public bool IsReceiver { get; set; }
        public long UpdatedTimestamp { get; set; }
        public long Expiration { get; set; }

        public String InitiatorLocation { get; set; }
        public String ReceiverLocation { get; set; }

    }

}
