// Stand-in of the game's HTTP server: its data (master tables, server settings) and the user records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>One user's record, made by user/create.php.</summary>
	public class User
	{
		public int id;
		public string key, name, account_id = "";
		public int avatar_no, account_type;
		public List<int> avatars = new List<int>();
		public int heart, max_heart, recovery_time;
		public long heart_at, infinity_until;
		public int coin, coin_exchanged, stone, stone_free, undo_num, crowns;
		public long crown_at;
		public Dictionary<int, int> items = new Dictionary<int, int>();
		/// <summary>Cleared world_masters rows (puzzle stages and opened gates) by world_masters id.</summary>
		public Dictionary<int, Clear> clears = new Dictionary<int, Clear>();
		public int latest_world;
		public List<Mail> mails = new List<Mail>();
		public int mail_seq;
		public string last_login = "";
		public int login_count, continuity, present_send_type;
		public List<int> present_to = new List<int>();
		public Dictionary<int, EventRecord> events = new Dictionary<int, EventRecord>();
		public List<long[]> payments = new List<long[]>();
	}

	public class Clear
	{
		public int moves, bits;
		public bool crown;
	}

	public class Mail
	{
		public int id, reward;
		public string title, message;
		public long sent, limit;
		public bool viewed;
	}

	public class EventRecord
	{
		public int plays, clears, moves, rotation, move, gimmick;
		public string history = "";
		public long at;
	}

	class StoreFile
	{
		public List<User> users = new List<User>();
		public List<string> receipts = new List<string>();
	}

	public partial class Server
	{
		static readonly JsonSerializerOptions STORE_OPT = new JsonSerializerOptions { IncludeFields = true };
		const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

		string m_master_text;
		JsonObject m_master, m_conf;
		Dictionary<int, User> m_users = new Dictionary<int, User>();
		HashSet<string> m_receipts = new HashSet<string>();

		/// <summary>Version of the master data: get_data_base's master_var and every master_update.</summary>
		public int MasterVersion { get { return N(m_conf, "master_version"); } }
		/// <summary>The user records (read them only while no request runs, e.g. in tests).</summary>
		public IReadOnlyDictionary<int, User> Users { get { return m_users; } }

		/// <summary>Reads master.json (filling "@now+Nd" / "@now-Nd" with dates around now) and server.json.</summary>
		void LoadData()
		{
			DateTime now = JapanTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			string text = File.ReadAllText(Path.Combine(DataDir, "master.json"));
			m_master_text = Regex.Replace(text, "\"@now([+-]\\d+)d\"",
				m => "\"" + now.AddDays(int.Parse(m.Groups[1].Value)).ToString(DATE_FORMAT, CultureInfo.InvariantCulture) + "\"");
			m_master = JsonNode.Parse(m_master_text).AsObject();
			m_conf = JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "server.json"))).AsObject();
		}

		void LoadStore()
		{
			if (StorePath == null || !File.Exists(StorePath)) return;
			var file = JsonSerializer.Deserialize<StoreFile>(File.ReadAllText(StorePath), STORE_OPT);
			m_users = file.users.ToDictionary(u => u.id);
			m_receipts = new HashSet<string>(file.receipts);
		}

		void SaveStore()
		{
			if (StorePath == null) return;
			var file = new StoreFile { users = m_users.Values.ToList(), receipts = m_receipts.ToList() };
			File.WriteAllText(StorePath, JsonSerializer.Serialize(file, STORE_OPT));
		}

		//==== master access

		List<JsonObject> Table(string _name)
		{
			return m_master[_name].AsArray().Select(x => x.AsObject()).ToList();
		}

		JsonObject Row(string _table, int _id)
		{
			return Table(_table).FirstOrDefault(x => N(x, "id") == _id);
		}

		/// <summary>An int field, written as a number or a numeric string (0 when missing).</summary>
		static int N(JsonObject _o, string _key)
		{
			JsonNode n = _o == null ? null : _o[_key];
			if (n == null) return 0;
			int v;
			return n.GetValueKind() == JsonValueKind.Number ? n.GetValue<int>() : int.TryParse(n.ToString(), out v) ? v : 0;
		}

		static string S(JsonObject _o, string _key)
		{
			JsonNode n = _o == null ? null : _o[_key];
			return n == null ? "" : n.ToString();
		}

		static DateTime D(JsonObject _o, string _key)
		{
			DateTime d;
			return DateTime.TryParse(S(_o, _key), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
		}

		static bool IsOpen(JsonObject _o, DateTime _now)
		{
			return D(_o, "open_datetime") < _now && _now < D(_o, "close_datetime");
		}
	}
}
