/*
 * Renderable app score; Score is nullable and the game id is kept as encoded bytes.
 */
using Core.Model;

namespace Core.Model
{
	public interface IHighScoreObj : IRenderableObj, IObj
	{
		string AppName { get; set; }
		byte[] ThumbnailHash { get; set; }
		long? Score { get; set; }
		string EncodedJson { get; set; }
		byte[] EncodedGameId { get; set; }
	}
}
