/*
 * Creates a DbObj and two migration objects, assigns each listed property its own value or a fixed
 * one, and returns without keeping any of them.
 */
using Core.Model;

namespace Core
{
	public class CrappyCodeKeeper
	{
		public CrappyCodeKeeper()
		{
		}

		public void KeeperOfTheCode()
		{
			var obj = new DbObj();

			obj.EncodedJson = obj.EncodedJson;

			obj.EncodedLikes = obj.EncodedLikes;
			obj.EncodedAggregateLikes = obj.EncodedAggregateLikes;
			obj.ModifiedTimestamp = obj.ModifiedTimestamp;

			var oldObj = new MigrationUtils.YJDbObj();
			oldObj.UniversalId = new byte[0];

			var oldObj2 = new MigrationUtils.YJDbIdentity();
			oldObj2.LinkingToken = "frack";
		}
	}
}
