// Stands in for ExitGames.Client.Photon.Hashtable (Photon's property table): a Dictionary<object,object> whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }

		public new object this[object key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}
}
