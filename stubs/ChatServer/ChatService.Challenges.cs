// Game challenges between two players: a challenge is a "challenge" message in the "gchallenges"
// control feed of each of them (its id the challenge id's JSON, its body the players, the game, the
// state and the scores, as ChallengeProcessor reads it), and each player's tallies are "!vsStats"
// messages in their "gachievements" feed: for all games, for the game, and for the game against
// that opponent, as GamesUtil reads them.
using System;
using System.Linq;
using System.Text;
using Core;
using Core.App;
using Gartevia;

namespace ChatServer
{
    public partial class ChatService
    {
        // How long a challenge waits for its answer, as the client tells its users.
        static readonly TimeSpan ChallengeLifetime = TimeSpan.FromDays(7);

        void RegisterChallengeHandlers()
        {
            // The caller's score in the game, sent to an opponent who takes challenges.
            On<LDExtendChallengeRequest>((session, request) =>
            {
                var me = Me(session);
                Account receiver;
                if (request.Id == null || request.Id.Account != me.Id || request.GameId == null)
                    throw new Refusal("Unauthorized", "a challenge id of the caller's and a game");
                if (request.ReceiverAccount == null || !State.Accounts.TryGetValue(request.ReceiverAccount, out receiver) || receiver.Id == me.Id)
                    throw new Refusal("AccountNotFound", request.ReceiverAccount);
                if (!receiver.OptedInForChallenges)
                    throw new Refusal("GameChallengeService_UserNotOptedIn", receiver.Id);
                if (Challenge(request.Id) != null)
                    throw new Refusal("Unauthorized", "this challenge is there already");
                WriteChallenge(request.Id, new ChallengeProcessor.GameChallengeMessage
                {
                    State = "Pending",
                    Initiator = me.Id,
                    Receiver = receiver.Id,
                    Data = request.GameState,
                    GameId = request.GameId,
                    InitiatorScore = request.Score,
                    Expiration = DateTimeOffset.UtcNow.Add(ChallengeLifetime).ToUnixTimeMilliseconds(),
                });
                Tally(me.Id, receiver.Id, request.GameId, stats => stats.Initiated++);
                Tally(receiver.Id, me.Id, request.GameId, stats => stats.Received++);
                return null;
            });
            // The receiver's answer: its score, or that it ran away.
            On<LDGameChallengeCompleteRequest>((session, request) =>
            {
                var me = Me(session);
                var challenge = request.Id == null ? null : Challenge(request.Id);
                if (challenge == null || challenge.Receiver != me.Id)
                    throw new Refusal("Unauthorized", "no challenge to the caller with this id");
                if (challenge.State != "Pending" || challenge.Expiration < DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
                    throw new Refusal("GameChallengeService_ChallengeExpired", "this challenge was answered, or waited too long");
                challenge.State = request.ChallengeRejected ? "Rejected" : "Complete";
                challenge.ReceiverScore = request.Score;
                WriteChallenge(request.Id, challenge);
                var lead = Math.Sign(challenge.InitiatorScore - challenge.ReceiverScore);
                Tally(challenge.Initiator, me.Id, challenge.GameId, stats =>
                {
                    if (request.ChallengeRejected) stats.TheyRanAway++;
                    else if (lead > 0) stats.Won++;
                    else if (lead < 0) stats.Lost++;
                    else stats.Tied++;
                });
                Tally(me.Id, challenge.Initiator, challenge.GameId, stats =>
                {
                    if (request.ChallengeRejected) stats.IRanAway++;
                    else if (lead < 0) stats.Won++;
                    else if (lead > 0) stats.Lost++;
                    else stats.Tied++;
                });
                return null;
            });
        }

        static LDTypedId ChallengeMessageId(LDGameChallengeId id)
        {
            return new LDTypedId { Type = "challenge", Id = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(id)) };
        }

        // The challenge as its initiator's feed keeps it, or null.
        ChallengeProcessor.GameChallengeMessage Challenge(LDGameChallengeId id)
        {
            FeedData feed;
            if (!State.Feeds.TryGetValue(LDFeed.SpecificControlFeed(id.Account, LDFeed.GAME_CHALLENGES).Encoded, out feed))
                return null;
            var messageId = ChallengeMessageId(id);
            var message = feed.Messages.FirstOrDefault(m => SameId(m.Id, messageId));
            return message == null ? null : JsonUtils.DeserializeObject<ChallengeProcessor.GameChallengeMessage>(message.Body);
        }

        void WriteChallenge(LDGameChallengeId id, ChallengeProcessor.GameChallengeMessage challenge)
        {
            foreach (var player in new[] { challenge.Initiator, challenge.Receiver })
                Write(ControlFeed(player, LDFeed.GAME_CHALLENGES), new LDMessage
                {
                    Id = ChallengeMessageId(id),
                    Owner = challenge.Initiator,
                    Body = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(challenge)),
                });
        }

        // Counts a challenge in the player's tallies: all games (an empty key), the game (its
        // id's JSON), and the game against the opponent (the game's key, '^', the opponent).
        void Tally(string player, string opponent, LDItemId game, Action<GamesUtil.GameChallengeStatsObj> count)
        {
            var feed = ControlFeed(player, LDFeed.GAME_ACHIEVEMENTS);
            var gameKey = LDUtils.CreateKey(game);
            foreach (var key in new[] { new byte[0], gameKey, gameKey.Concat(Encoding.UTF8.GetBytes("^" + opponent)).ToArray() })
            {
                var id = new LDTypedId { Type = "!vsStats", Id = key };
                var stored = feed.Messages.FirstOrDefault(m => SameId(m.Id, id));
                var stats = stored == null ? new GamesUtil.GameChallengeStatsObj() : JsonUtils.DeserializeObject<GamesUtil.GameChallengeStatsObj>(stored.Body);
                count(stats);
                Write(feed, new LDMessage { Id = id, Owner = player, Body = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(stats)) });
            }
        }
    }
}
