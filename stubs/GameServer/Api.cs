// Stand-in of the game's HTTP server: the API endpoints, answering from the request and the user's record.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		// result codes of the game (ResCodeDefine)
		const int HEART_MAX = 7, KEY_NG = 8, NO_USER = 9, STONE_NOT_ENOUGH = 11, NO_MAIL = 12, HEART_SHORTAGE = 14, NO_PROGRESS = 16,
			NOT_EXIST_ITEM = 18, SETTLEMENT_INVALID = 20, NO_STAGE_MASTER = 24, NO_WORLD_MASTER = 25, GATE_NO_PROGRESS = 27,
			GATE_OPENED = 28, NO_GATE_MASTER = 29, STAR_NOT_ENOUGH = 30, EVENT_NOT_OPEN = 31, COIN_NOT_ENOUGH = 32, NO_DEFINE = 99;
		const int NORMAL = 1, DAILY = 2;            // StageConfig.eCategory
		const int PUZZLE = 1, BARRIER = 2;          // StageConfig.eStageType
		const int OPEN_STAR = 1, OPEN_SAPPHIRE = 2, OPEN_COIN = 3;	// BarrierStageConfig.eOpenType

		class ApiError : Exception
		{
			public readonly int Res;
			public ApiError(int _res, string _msg) : base(_msg) { Res = _res; }
		}

		/// <summary>One request: its form, the caller's record and the time.</summary>
		class Req
		{
			public NameValueCollection Form;
			public User User;
			public long Now;
			public DateTime Date;
			public int I(string _key) { int v; return int.TryParse(Form[_key], out v) ? v : 0; }
			public string S(string _key) { return Form[_key] ?? ""; }
		}

		static readonly HashSet<string> NO_AUTH = new HashSet<string> {
			"user/create.php", "downloads/get_data_base.php", "downloads/client_download_list.php",
			"info/get_notice.php", "payment/get_stone_list.php", "user/check.php", "etc/get_server_datetime.php",
		};

		static Dictionary<string, object> Obj(params object[] _kv)
		{
			var d = new Dictionary<string, object>();
			for (int i = 0; i + 1 < _kv.Length; i += 2) d[(string)_kv[i]] = _kv[i + 1];
			return d;
		}

		/// <summary>Runs one API call and returns the envelope with its body.</summary>
		Dictionary<string, object> Call(string _path, NameValueCollection _form)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			var req = new Req { Form = _form, Now = now, Date = JapanTime(now) };
			var env = Obj("res", 0, "servertime", now, "msg", "", "master_update", MasterVersion);
			try
			{
				if (!NO_AUTH.Contains(_path))
				{
					req.User = Auth(_path, req);
					Regen(req.User, now);
				}
				foreach (var kv in Dispatch(_path, req)) env[kv.Key] = kv.Value;
			}
			catch (ApiError e)
			{
				env["res"] = e.Res;
				env["msg"] = e.Message;
			}
			catch (Exception e)
			{
				env["res"] = NO_DEFINE;
				env["msg"] = e.GetType().Name + ": " + e.Message;
			}
			return env;
		}

		User Auth(string _path, Req _req)
		{
			int id = _req.I("user_masters_id");
			string key = _req.S("key");
			User u;
			if (!m_users.TryGetValue(id, out u))
			{
				// a user known to the client but not to this run (no store file): login adopts it afresh
				if (_path != "user/login.php" || id <= 0 || key.Length == 0) throw new ApiError(NO_USER, "User not found.");
				u = NewUser(id, key, "Player", 1001);
			}
			if (u.key != key) throw new ApiError(KEY_NG, "Authentication failed.");
			return u;
		}

		Dictionary<string, object> Dispatch(string _path, Req q)
		{
			User u = q.User;
			switch (_path)
			{
			//==== downloads
			case "downloads/get_data_base.php":
				return Obj("master_var", MasterVersion, "master_url", BaseUrl + "master.json");
			case "downloads/client_download_list.php":
				return Obj("download_url", S(m_conf, "client_download_url"), "message", "");
			case "etc/get_server_datetime.php":
				return Obj();

			//==== user
			case "user/create.php":
				return CreateUser(q);
			case "user/login.php":
				return Login(q);
			case "user/get_playing_info.php":
				return Obj("mail_unread_count", u.mails.Count(m => !m.viewed && m.limit > q.Now),
					"friend_list", Friends(u).Select(f => Obj("account_id", f.account_id, "world_masters_id", Phase(f))).ToList());
			case "user/link_other_account.php":
				u.account_type = q.I("account_type");
				u.account_id = u.account_type == 0 ? "" : q.S("account_id");
				if (u.account_type > 0 && u.present_send_type == 0) u.present_send_type = 1;	// NOT_YET
				return Obj("user_masters_id", u.id);
			case "user/check.php":
			{
				// the user linked to an SNS account (id 0 when none)
				User linked = m_users.Values.FirstOrDefault(x => x.account_type > 0 && x.account_type == q.I("account_type") && x.account_id == q.S("account_id"));
				return Obj("user_masters_id", linked == null ? 0 : linked.id, "auth_key", linked == null ? "" : linked.key);
			}
			case "user/set_profile.php":
				u.name = q.S("name");
				u.avatar_no = q.I("avatar_no");
				return Obj();

			//==== info, mail, present
			case "info/get_notice.php":
				return Obj("information_masters", m_conf["notices"].AsArray().Select(x => x.AsObject()).Select(n => Obj(
					"id", N(n, "id"), "type", N(n, "type"), "title", S(n, "title"), "description", S(n, "description"),
					"image_file_name", S(n, "image_file_name"),
					"publish_datetime", Obj("date", q.Date.AddDays(N(n, "days_ago") * -1).ToString(DATE_FORMAT, CultureInfo.InvariantCulture), "timezone_type", 3, "timezone", TimeZoneInfo.Local.Id))).ToList());
			case "mail/get_list.php":
				u.mails.RemoveAll(m => m.limit <= q.Now);
				return Obj("user_mail_list", u.mails.Select(m => Obj("id", m.id, "title", m.title, "limit_datetime", Date(m.limit),
					"view_flag", m.viewed ? 1 : 0, "reward_masters_id", m.reward, "send_date_time", Date(m.sent))).ToList());
			case "mail/open.php":
			case "mail/select_delete.php":
				return MailAction(q, _path == "mail/open.php");
			case "present/get_friend_list.php":
				return Obj("friend_list", Friends(u).Select(f => Obj("account_id", f.account_id, "user_masters_id", f.id,
						"player_name", f.name, "send_flag", u.present_to.Contains(f.id) ? 0 : 1)).ToList(),
					"reward_masters", Rewards(N(m_conf, "present_reward_masters_id")).Select(r => RewardJson(r)).ToList());
			case "present/send.php":
			{
				User target;
				if (!m_users.TryGetValue(q.I("target_user_masters_id"), out target)) throw new ApiError(NO_USER, "User not found.");
				JsonObject m = m_conf["mails"]["present"].AsObject();
				AddMail(target, S(m, "title"), string.Format(S(m, "message"), u.name), N(m_conf, "present_reward_masters_id"), q.Now);
				u.present_to.Add(target.id);
				u.present_send_type = 2;	// SENT
				return Obj();
			}

			//==== ranking
			case "ranking/get_list.php":
			{
				List<User> list = CrownRanking(q.I("ranking_type") == 2 ? Friends(u).Append(u) : m_users.Values);
				return Obj("order_no", list.IndexOf(u) + 1, "crown_count", u.crowns, "update_datetime", Date(u.crown_at), "world_masters_id", Phase(u),
					"ranking_list", list.Take(100).Select((x, i) => Obj("order_no", i + 1, "player_name", x.name, "avatar_no", x.avatar_no,
						"crown_count", x.crowns, "update_datetime", Date(x.crown_at), "world_masters_id", Phase(x), "account_id", x.account_id)).ToList());
			}
			case "ranking/get_event_list.php":
				return EventRankingList(q);

			//==== payment, shop, item
			case "payment/get_stone_list.php":
				return Obj("products", m_conf["products"].AsArray().Select(x => x.AsObject()).Select(p => Obj("id", N(p, "id"), "name", S(p, "name"),
					"product_id", S(p, "product_id"), "set_num", N(p, "set_num"), "price", N(p, "price"))).ToList());
			case "payment/add_stone.php":
			{
				string receipt = q.S("receipt");
				JsonObject product = m_conf["products"].AsArray().Select(x => x.AsObject())
					.FirstOrDefault(p => receipt.Contains(S(p, "product_id"), StringComparison.Ordinal));
				if (product == null || receipt.Length == 0) throw new ApiError(SETTLEMENT_INVALID, "The purchase could not be confirmed.");
				if (m_receipts.Add(receipt))
				{
					u.stone += N(product, "set_num");
					u.payments.Add(new long[] { q.Now, N(product, "price") });
				}
				return Obj("stone_num", u.stone);
			}
			case "payment/get_monthly_paid.php":
				return Obj("monthly_payments", u.payments.Where(p => SameMonth(p[0], q.Date)).Sum(p => (int)p[1]));
			case "payment/get_purchase_history.php":
				return Obj("buy_total", u.stone, "free_total", u.stone_free);
			case "shop/buy_coin.php":
			{
				JsonObject rate = Row("coin_exchange_rate_masters", q.I("coin_exchange_rate_masters_id"));
				if (rate == null) throw new ApiError(NOT_EXIST_ITEM, "No such exchange rate.");
				SpendStone(u, N(rate, "use_stone_number"));
				u.coin_exchanged += N(rate, "get_coin_number");
				return Obj("coin", u.coin, "coin_exchanged", u.coin_exchanged, "user_stones", Stones(u));
			}
			case "shop/buy_undo_feature.php":
			{
				JsonObject undo = m_conf["undo_feature"].AsObject();
				SpendStone(u, N(undo, "stone"));
				u.undo_num = N(undo, "num");
				return Obj("undo_num", u.undo_num, "user_stones", Stones(u));
			}
			case "shop/heart_recovery.php":
				if (u.heart >= u.max_heart) throw new ApiError(HEART_MAX, "Your hearts are full.");
				SpendStone(u, N(m_conf, "heart_recovery_stone"));
				u.heart = u.max_heart;
				return Obj("now_heart", u.heart, "user_stones", Stones(u));
			case "item/buy_puzzle_item.php":
			{
				JsonObject item = Row("puzzle_item_masters", q.I("puzzle_item_masters_id"));
				if (item == null) throw new ApiError(NOT_EXIST_ITEM, "No such item.");
				SpendStone(u, N(item, "spend_stone_number"));
				AddItem(u, N(item, "id"), N(item, "units_purchased"));
				return Obj("user_stones", Stones(u), "user_puzzle_item_list", Items(u));
			}
			case "item/use_puzzle_item.php":
			{
				int id = q.I("puzzle_item_masters_id"), n;
				if (!u.items.TryGetValue(id, out n) || n <= 0) throw new ApiError(NOT_EXIST_ITEM, "No such item owned.");
				u.items[id] = n - 1;
				return Obj("user_puzzle_item_list", Items(u));
			}

			//==== stage
			case "stage/get_stage_info.php":
			{
				JsonObject stage = Row("normal_stage_masters", q.I("stage_masters_id"));
				if (stage == null) throw new ApiError(NO_STAGE_MASTER, "No such stage.");
				return Obj("stage_info", StageInfo(stage, NORMAL));
			}
			case "stage/get_event_info.php":
			{
				JsonObject ev = Table("event_stage_masters").LastOrDefault(x => IsOpen(x, q.Date));
				if (ev == null) throw new ApiError(EVENT_NOT_OPEN, "No event is being held now.");
				int eid = N(ev, "id");
				EventRecord rec = Record(u, eid);
				List<User> list = EventRanking(m_users.Values, eid);
				return Obj("play_num", rec.plays, "clear_num", rec.clears, "stage_info", StageInfo(ev, DAILY),
					"ranking_list", SimpleRanking(list, eid), "order_no", list.IndexOf(u) + 1, "moves", rec.moves,
					"rotation_count", rec.rotation, "move_count", rec.move, "gimmick_count", rec.gimmick);
			}
			case "stage/play.php":
				return Play(q);
			case "stage/continue_play.php":
				SpendStone(u, N(m_conf, "continue_stone"));
				return Obj("user_stones", Stones(u));
			case "stage/result.php":
				return Result(q);
			case "stage/open_gate.php":
				return OpenGate(q);
			}
			throw new ApiError(NO_DEFINE, "Unknown API: " + _path);
		}

		//==== user

		User NewUser(int _id, string _key, string _name, int _avatar_no)
		{
			JsonObject init = m_conf["new_user"].AsObject();
			var u = new User {
				id = _id, key = _key, name = _name, avatar_no = _avatar_no,
				heart = N(init, "heart"), max_heart = N(init, "max_heart"), recovery_time = N(init, "recovery_time"),
				coin = N(init, "coin"), stone = N(init, "stone"), stone_free = N(init, "stone_free"), undo_num = N(init, "undo_num"),
				avatars = init["avatars"].AsArray().Select(x => (int)x).ToList(),
			};
			foreach (var kv in init["items"].AsObject()) AddItem(u, int.Parse(kv.Key), (int)kv.Value);
			if (!u.avatars.Contains(_avatar_no) && _avatar_no > 0) u.avatars.Add(_avatar_no);
			m_users[_id] = u;
			return u;
		}

		Dictionary<string, object> CreateUser(Req q)
		{
			int account_type = q.I("account_type");
			string account_id = q.S("account_id");
			// an SNS account already linked to a user gives that user back
			User u = account_type > 0 && account_id != "dummy" && account_id.Length > 0
				? m_users.Values.FirstOrDefault(x => x.account_type == account_type && x.account_id == account_id) : null;
			if (u == null)
			{
				int id = m_users.Count == 0 ? 1 : m_users.Keys.Max() + 1;
				u = NewUser(id, Guid.NewGuid().ToString("N"), q.S("user_name"), q.I("avatar_no"));
				if (account_type > 0 && account_id != "dummy")
				{
					u.account_type = account_type;
					u.account_id = account_id;
				}
				JsonObject m = m_conf["mails"]["welcome"].AsObject();
				AddMail(u, S(m, "title"), S(m, "message"), N(m, "reward_masters_id"), q.Now);
			}
			return Obj("user_masters_id", u.id, "auth_key", u.key);
		}

		Dictionary<string, object> Login(Req q)
		{
			User u = q.User;
			string today = q.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			int bonus_flag = 0, reward = 0;
			if (u.last_login != today)
			{
				// first login of the day: login bonus by mail, the day's present may be sent again
				u.continuity = u.last_login == q.Date.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ? u.continuity + 1 : 1;
				u.login_count++;
				u.last_login = today;
				JsonObject term = Table("event_login_bonus_term_masters").FirstOrDefault(x => IsOpen(x, q.Date));
				List<JsonObject> rows = term != null
					? Table("event_login_bonus_masters").Where(x => N(x, "event_login_bonus_term_masters_id") == N(term, "id")).ToList()
					: Table("login_bonus_masters");
				rows = rows.OrderBy(x => N(x, "date_number")).ToList();
				if (rows.Count > 0)
				{
					reward = N(rows[(u.continuity - 1) % rows.Count], "reward_masters_id");
					bonus_flag = 1;
					JsonObject m = m_conf["mails"]["login_bonus"].AsObject();
					AddMail(u, S(m, "title"), string.Format(S(m, "message"), u.continuity), reward, q.Now);
				}
				u.present_to.Clear();
				u.present_send_type = u.account_type > 0 ? 1 : 0;	// NOT_YET / NONE
			}
			return Obj(
				"user_state", Obj("name", u.name, "now_heart", u.heart, "max_heart", u.max_heart, "recovery_time", u.recovery_time,
					"previous_recovery_time", u.heart_at, "avatar_no", u.avatar_no, "coin_exchanged", u.coin_exchanged, "coin", u.coin,
					"undo_num", u.undo_num, "infinity_heart_limit_datetime", u.infinity_until > q.Now ? Date(u.infinity_until) : "",
					"present_send_type", u.present_send_type),
				"user_avatar_list_csv", string.Join(",", u.avatars),
				"user_stones", Stones(u),
				"user_puzzle_item_list", Items(u),
				"user_stage_progress", Progress(u),
				"login_bonus", Obj("bonus_flag", bonus_flag, "login_count", u.login_count, "continuity_login_count", u.continuity, "reward_masters_id", reward),
				"event_ranking_log_list", RankingLogs(u, q.Date));
		}

		/// <summary>The closed events (log_type 1-3 as get_event_list's) the user is ranked in, with the user's rank.</summary>
		List<Dictionary<string, object>> RankingLogs(User _u, DateTime _date)
		{
			return PastEvents(_date).Take(3).Select((x, i) => Obj("log_type", i + 1, "read_flag", 0, "event_masters_id", N(x, "id"),
				"order_no", EventRanking(m_users.Values, N(x, "id")).IndexOf(_u) + 1)).Where(x => (int)x["order_no"] > 0).ToList();
		}

		IEnumerable<JsonObject> PastEvents(DateTime _date)
		{
			return Table("event_stage_masters").Where(x => D(x, "close_datetime") <= _date).OrderByDescending(x => D(x, "close_datetime"));
		}

		/// <summary>Other users linked to the same kind of SNS account (the stand-in has no SNS friend graph).</summary>
		IEnumerable<User> Friends(User _u)
		{
			return m_users.Values.Where(x => x != _u && _u.account_type > 0 && x.account_type == _u.account_type && x.account_id.Length > 0);
		}

		/// <summary>Hearts come back one per recovery_time seconds up to max_heart.</summary>
		static void Regen(User _u, long _now)
		{
			if (_u.heart >= _u.max_heart || _u.recovery_time <= 0)
			{
				_u.heart_at = _now;
				return;
			}
			long n = (_now - _u.heart_at) / _u.recovery_time;
			_u.heart = (int)Math.Min(_u.max_heart, _u.heart + n);
			_u.heart_at = _u.heart >= _u.max_heart ? _now : _u.heart_at + n * _u.recovery_time;
		}

		//==== stones, coins, items, rewards, mail

		static Dictionary<string, object> Stones(User _u)
		{
			return Obj("possess_number", _u.stone, "possess_number_free", _u.stone_free);
		}

		static List<Dictionary<string, object>> Items(User _u)
		{
			return _u.items.OrderBy(kv => kv.Key).Select(kv => Obj("puzzle_item_masters_id", kv.Key, "puzzle_item_count", kv.Value)).ToList();
		}

		static void AddItem(User _u, int _id, int _num)
		{
			int n;
			_u.items.TryGetValue(_id, out n);
			_u.items[_id] = n + _num;
		}

		/// <summary>Spends sapphires, the bought ones first (as PurchaseStatus.ConsumeSapphire).</summary>
		static void SpendStone(User _u, int _num)
		{
			if (_u.stone + _u.stone_free < _num) throw new ApiError(STONE_NOT_ENOUGH, "Not enough sapphires.");
			int paid = Math.Min(_u.stone, _num);
			_u.stone -= paid;
			_u.stone_free -= _num - paid;
		}

		/// <summary>Spends coins, the exchanged ones first (as PurchaseStatus.ConsumeCoin).</summary>
		static void SpendCoin(User _u, int _num)
		{
			if (_u.coin + _u.coin_exchanged < _num) throw new ApiError(COIN_NOT_ENOUGH, "Not enough coins.");
			int bought = Math.Min(_u.coin_exchanged, _num);
			_u.coin_exchanged -= bought;
			_u.coin -= _num - bought;
		}

		/// <summary>The rows a reward gives: itself, or its group's rows for a SET (99).</summary>
		List<JsonObject> Rewards(int _reward_masters_id)
		{
			JsonObject r = Row("reward_masters", _reward_masters_id);
			if (r == null) return new List<JsonObject>();
			if (N(r, "type") != 99) return new List<JsonObject> { r };
			return Table("reward_group_masters").Where(x => N(x, "group_id") == N(r, "reward_group_masters_group_id")).ToList();
		}

		static Dictionary<string, object> RewardJson(JsonObject _r)
		{
			return Obj("type", N(_r, "type"), "puzzle_item_masters_id", N(_r, "puzzle_item_masters_id"), "value", N(_r, "value"), "avatar_no", N(_r, "avatar_no"));
		}

		/// <summary>Gives a reward to the user (as RewardData.GetReward does on the client) and returns its rows.</summary>
		List<Dictionary<string, object>> Grant(User _u, int _reward_masters_id)
		{
			var given = new List<Dictionary<string, object>>();
			foreach (JsonObject r in Rewards(_reward_masters_id))
			{
				int v = N(r, "value");
				switch (N(r, "type"))
				{
				case 1: _u.heart += v; break;
				case 2: _u.coin += v; break;
				case 3: _u.stone_free += v; break;
				case 4: AddItem(_u, N(r, "puzzle_item_masters_id"), v); break;
				case 5: _u.crowns += v; break;
				case 6: if (!_u.avatars.Contains(N(r, "avatar_no"))) _u.avatars.Add(N(r, "avatar_no")); break;
				}
				given.Add(RewardJson(r));
			}
			return given;
		}

		void AddMail(User _u, string _title, string _message, int _reward, long _now)
		{
			_u.mails.Add(new Mail { id = ++_u.mail_seq, title = _title, message = _message, reward = _reward,
				sent = _now, limit = _now + 86400L * Math.Max(1, N(m_conf, "mail_days")) });
		}

		Dictionary<string, object> MailAction(Req q, bool _open)
		{
			User u = q.User;
			var ids = new HashSet<int>(q.S("user_mail_lists_ids_csv").Split(',').Select(s => { int v; return int.TryParse(s, out v) ? v : 0; }));
			List<Mail> mails = u.mails.Where(m => ids.Contains(m.id)).ToList();
			if (mails.Count == 0) throw new ApiError(NO_MAIL, "The mail is no longer available.");
			var given = new List<Dictionary<string, object>>();
			foreach (Mail m in mails)
			{
				if (_open && !m.viewed) given.AddRange(Grant(u, m.reward));
				m.viewed |= _open;
			}
			if (!_open) u.mails.RemoveAll(m => ids.Contains(m.id));
			var body = Obj("user_mail_list", mails.Select(m => Obj("id", m.id, "title", m.title, "message", m.message)).ToList(),
				"user_stone", Stones(u), "coin", u.coin, "now_heart", u.heart, "user_puzzle_item_list", Items(u), "reward_masters", given);
			if (_open)
			{
				body["crown"] = u.crowns;
				body["avatar_no_csv"] = string.Join(",", u.avatars);
			}
			return body;
		}

		//==== stages

		/// <summary>Play position: the number of cleared world_masters rows + 1 (as StageStatus.CalculateStatus).</summary>
		static int Phase(User _u)
		{
			return _u.clears.Count + 1;
		}

		int Stars(User _u)
		{
			return _u.clears.Values.Sum(c => BitOperations.PopCount((uint)(c.bits & 7)));
		}

		/// <summary>user_stage_progress: "world_masters_id,moves,crowns,clear_flag,crown_flag,mission_bits;..."
		/// (the last field is what NetworkUtility.ConvertToStageClearStatusArray stores as the mission bits).</summary>
		Dictionary<string, object> Progress(User _u)
		{
			string ssv = string.Join(";", _u.clears.OrderBy(kv => kv.Key).Select(kv =>
				string.Format("{0},{1},{2},1,{2},{3}", kv.Key, kv.Value.moves, kv.Value.crown ? 1 : 0, kv.Value.bits)));
			return Obj("latest_clear_world_masters_id", _u.latest_world, "stage_information_ssv", ssv);
		}

		Dictionary<string, object> StageInfo(JsonObject _stage, int _type)
		{
			var info = Obj(_type == DAILY ? "event_stage_masters_id" : "stage_masters_id", N(_stage, "id"), "path", BaseUrl,
				"filename", S(_stage, "file_name"), "version", N(_stage, "version"), "layout_no", N(_stage, "layout_no"), "spend_heart", N(_stage, "spend_heart"));
			if (_type == DAILY) info["close_datetime"] = S(_stage, "close_datetime");
			return info;
		}

		/// <summary>The world_masters row of a normal stage.</summary>
		JsonObject WorldOf(int _stage_id)
		{
			return Table("world_masters").FirstOrDefault(x => N(x, "type") == PUZZLE && N(x, "masters_id") == _stage_id);
		}

		static EventRecord Record(User _u, int _event_id)
		{
			EventRecord r;
			if (!_u.events.TryGetValue(_event_id, out r)) _u.events[_event_id] = r = new EventRecord();
			return r;
		}

		/// <summary>The stage of a play: checks it exists and is open (normal: reached; event: held now).</summary>
		JsonObject PlayableStage(Req q, int _type, int _id)
		{
			if (_type == DAILY)
			{
				JsonObject ev = Row("event_stage_masters", _id);
				if (ev == null) throw new ApiError(NO_STAGE_MASTER, "No such stage.");
				if (!IsOpen(ev, q.Date)) throw new ApiError(EVENT_NOT_OPEN, "The event is over.");
				return ev;
			}
			JsonObject stage = Row("normal_stage_masters", _id);
			JsonObject world = WorldOf(_id);
			if (stage == null || world == null) throw new ApiError(NO_STAGE_MASTER, "No such stage.");
			if (N(world, "id") > Phase(q.User)) throw new ApiError(NO_PROGRESS, "The stage is not open yet.");
			return stage;
		}

		Dictionary<string, object> Play(Req q)
		{
			User u = q.User;
			int type = q.I("stage_type");
			JsonObject stage = PlayableStage(q, type, q.I("stage_masters_id"));
			int heart = u.infinity_until > q.Now ? 0 : N(stage, "spend_heart");
			int coin = 0;
			foreach (string s in q.S("submission_item_masters_id_csv").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				int id;
				JsonObject item = int.TryParse(s, out id) ? Row("submission_item_masters", id) : null;
				if (item == null) throw new ApiError(NOT_EXIST_ITEM, "No such item.");
				coin += N(item, "spend_coin_number");
			}
			if (u.heart < heart) throw new ApiError(HEART_SHORTAGE, "Not enough hearts.");
			SpendCoin(u, coin);
			if (u.heart >= u.max_heart) u.heart_at = q.Now;
			u.heart -= heart;
			if (type == DAILY) Record(u, N(stage, "id")).plays++;
			return Obj("stage_key", Guid.NewGuid().ToString("N"), "use_heart", heart, "now_heart", u.heart,
				"use_coin", coin, "coin", u.coin, "coin_exchanged", u.coin_exchanged);
		}

		Dictionary<string, object> Result(Req q)
		{
			User u = q.User;
			int type = q.I("stage_type");
			JsonObject stage = type == DAILY ? Row("event_stage_masters", q.I("stage_masters_id")) : Row("normal_stage_masters", q.I("stage_masters_id"));
			if (stage == null) throw new ApiError(NO_STAGE_MASTER, "No such stage.");
			bool clear = q.I("stage_clear_flag") > 0;
			int moves = Math.Max(1, q.I("moves"));
			int star = 0, crown = 0, order = 0;
			var given = new List<Dictionary<string, object>>();
			var ranking = new List<Dictionary<string, object>>();
			if (type == DAILY)
			{
				int eid = N(stage, "id");
				EventRecord rec = Record(u, eid);
				if (clear)
				{
					if (rec.clears++ == 0) given = Grant(u, N(stage, "reward_masters_id"));
					if (rec.moves <= 0 || moves < rec.moves)
					{
						rec.moves = moves;
						rec.rotation = q.I("rotation_count");
						rec.move = q.I("move_count");
						rec.gimmick = q.I("gimmick_count");
						rec.history = q.S("play_history_text");
						rec.at = q.Now;
					}
				}
				List<User> list = EventRanking(m_users.Values, eid);
				order = list.IndexOf(u) + 1;
				ranking = SimpleRanking(list, eid);
			}
			else if (clear)
			{
				JsonObject world = WorldOf(N(stage, "id"));
				if (world == null) throw new ApiError(NO_WORLD_MASTER, "No such stage.");
				int wid = N(world, "id");
				Clear c;
				bool first = !u.clears.TryGetValue(wid, out c);
				if (first) u.clears[wid] = c = new Clear { moves = moves };
				int bits = c.bits | (q.I("submission_clear_bit_flag") & 7);
				star = BitOperations.PopCount((uint)bits) - BitOperations.PopCount((uint)c.bits);
				c.bits = bits;
				c.moves = Math.Min(c.moves, moves);
				if (q.I("crown_clear_flag") > 0 && !c.crown)
				{
					c.crown = true;
					crown = 1;
					u.crowns++;
					u.crown_at = q.Now;
				}
				u.latest_world = Math.Max(u.latest_world, wid);
				if (first) given = Grant(u, N(stage, "reward_masters_id"));
				if (crown > 0) order = CrownRanking(m_users.Values).IndexOf(u) + 1;
			}
			return Obj("star", star, "crown", crown, "order_no", order, "avatar_no_csv", string.Join(",", u.avatars),
				"reward_masters", given, "ranking_list", ranking);
		}

		Dictionary<string, object> OpenGate(Req q)
		{
			User u = q.User;
			JsonObject world = Row("world_masters", q.I("world_masters_id"));
			if (world == null || N(world, "type") != BARRIER) throw new ApiError(NO_WORLD_MASTER, "No such gate.");
			JsonObject gate = Row("gate_masters", N(world, "masters_id"));
			if (gate == null) throw new ApiError(NO_GATE_MASTER, "No such gate.");
			int wid = N(world, "id");
			if (u.clears.ContainsKey(wid)) throw new ApiError(GATE_OPENED, "The gate is already open.");
			if (Phase(u) != wid) throw new ApiError(GATE_NO_PROGRESS, "Clear the stages before the gate first.");
			switch (q.I("open_type"))
			{
			case OPEN_STAR:
				if (Stars(u) < N(gate, "need_star_number")) throw new ApiError(STAR_NOT_ENOUGH, "Not enough stars.");
				break;
			case OPEN_SAPPHIRE:
				SpendStone(u, N(gate, "use_stone_number"));
				break;
			case OPEN_COIN:
				SpendCoin(u, N(gate, "need_coin_number"));
				break;
			default:
				throw new ApiError(NO_DEFINE, "Unknown way of opening.");
			}
			u.clears[wid] = new Clear();
			u.latest_world = Math.Max(u.latest_world, wid);
			return Obj("user_stones", Stones(u), "user_stage_progress", Progress(u));
		}

		//==== rankings

		static List<User> CrownRanking(IEnumerable<User> _users)
		{
			return _users.OrderByDescending(x => x.crowns).ThenBy(x => x.crown_at).ThenBy(x => x.id).ToList();
		}

		static List<User> EventRanking(IEnumerable<User> _users, int _event_id)
		{
			return _users.Where(x => x.events.ContainsKey(_event_id) && x.events[_event_id].moves > 0)
				.OrderBy(x => x.events[_event_id].moves).ThenBy(x => x.events[_event_id].at).ThenBy(x => x.id).ToList();
		}

		static List<Dictionary<string, object>> SimpleRanking(List<User> _list, int _event_id)
		{
			return _list.Take(100).Select((x, i) => Obj("order_no", i + 1, "player_name", x.name, "avatar_no", x.avatar_no,
				"moves", x.events[_event_id].moves, "account_id", x.account_id)).ToList();
		}

		/// <summary>log_type 0: the event held now; 1-3: the events closed before, newest first.</summary>
		Dictionary<string, object> EventRankingList(Req q)
		{
			User u = q.User;
			List<JsonObject> events = Table("event_stage_masters");
			var past = PastEvents(q.Date);
			int log = q.I("log_type");
			JsonObject ev = log == 0 ? events.LastOrDefault(x => IsOpen(x, q.Date)) : past.Skip(log - 1).FirstOrDefault();
			if (ev == null) return Obj("order_no", 0, "ranking_list", new List<object>());
			int eid = N(ev, "id");
			IEnumerable<User> users = q.I("ranking_type") == 2 ? Friends(u).Append(u) : m_users.Values;
			List<User> list = EventRanking(users, eid);
			EventRecord mine = Record(u, eid);
			return Obj("order_no", list.IndexOf(u) + 1, "top_play_history_text", list.Count > 0 ? list[0].events[eid].history : "",
				"moves", mine.moves, "rotation_count", mine.rotation, "move_count", mine.move, "gimmick_count", mine.gimmick, "update_datetime", Date(mine.at),
				"ranking_list", list.Take(100).Select((x, i) => {
					EventRecord r = x.events[eid];
					return Obj("order_no", i + 1, "player_name", x.name, "avatar_no", x.avatar_no, "moves", r.moves, "rotation_count", r.rotation,
						"move_count", r.move, "gimmick_count", r.gimmick, "update_datetime", Date(r.at), "account_id", x.account_id);
				}).ToList(),
				"stage_info", StageInfo(ev, DAILY));
		}

		//==== dates

		static string Date(long _unix)
		{
			return JapanTime(_unix).ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
		}

		// the server's dates are on the Japan time wall clock, as the game reads them (Eclair.UnixTime)
		static DateTime JapanTime(long _unix)
		{
			return DateTimeOffset.FromUnixTimeSeconds(_unix).ToOffset(TimeSpan.FromHours(9)).DateTime;
		}

		static bool SameMonth(long _unix, DateTime _date)
		{
			DateTime d = JapanTime(_unix);
			return d.Year == _date.Year && d.Month == _date.Month;
		}
	}
}
