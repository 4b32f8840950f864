// Stand-in for the Photon client library's ExitGames.Client.Photon.Hashtable (a Dictionary<object, object> whose
// indexer answers null for a missing key) and ConnectionProtocol.
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1 }

	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public Hashtable(int capacity) : base(capacity) { }

		public new object this[object key]
		{
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder("{");
			foreach (KeyValuePair<object, object> p in this) {
				if (s.Length > 1) s.Append(", ");
				s.Append("(").Append(p.Key == null ? "null" : p.Key.GetType().Name).Append(")").Append(p.Key).Append("=")
					.Append("(").Append(p.Value == null ? "null" : p.Value.GetType().Name).Append(")").Append(p.Value);
			}
			return s.Append("}").ToString();
		}
	}
}
