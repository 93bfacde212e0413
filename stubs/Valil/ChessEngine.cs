// Stand-in for the chess engine library's Valil.Chess.Engine.ChessEngine: a small alpha-beta engine that answers the computer's move for a FEN.
using System;
using System.Diagnostics;

namespace Valil.Chess.Engine
{
	/// <summary>
	/// Reads a FEN (pieces, side to move, castling, en passant), generates the legal moves and runs an
	/// iterative-deepening alpha-beta search with a capture search at the leaves, on material plus a
	/// little piece-square evaluation. Answers are "e2e4", "e7e8Q" (upper-case promotion letter), or
	/// empty when there is no legal move.
	/// </summary>
	public class ChessEngine
	{
		/// <summary>Plies searched when GetNextMove is asked for depth 0.</summary>
		public static int MAX_PLY = 32;
		/// <summary>Size of the move stack the callers set beside MAX_PLY; this engine keeps a fixed buffer per ply.</summary>
		public static int MAX_MOV = 32 * 40;

		// Each answer stops deepening after this long; the last finished depth gives the move.
		const int TimeLimitMs = 1500;
		const int Mate = 100000;
		const int MaxPly = 128;
		const int P = 1, N = 2, B = 3, R = 4, Q = 5, K = 6;
		static readonly int[] Value = { 0, 100, 320, 330, 500, 900, 0 };
		static readonly int[][] KnightTo = new int[64][], KingTo = new int[64][];
		// Per square, 8 rays: 0-3 along ranks and files, 4-7 along diagonals.
		static readonly int[][][] Rays = new int[64][][];

		// Position per ply (copy-make): 64 squares, +piece white, -piece black.
		int[][] board = new int[MaxPly + 1][];
		int[] side = new int[MaxPly + 1], castling = new int[MaxPly + 1], ep = new int[MaxPly + 1];
		int[][] moves = new int[MaxPly][];
		int[][] keys = new int[MaxPly][];
		Stopwatch clock;
		long nodes;
		bool stopped;
		int rootBest;

		static ChessEngine()
		{
			int[,] kn = { { 1, 2 }, { 2, 1 }, { 2, -1 }, { 1, -2 }, { -1, -2 }, { -2, -1 }, { -2, 1 }, { -1, 2 } };
			int[,] dirs = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 }, { 1, 1 }, { 1, -1 }, { -1, 1 }, { -1, -1 } };
			for (int sq = 0; sq < 64; sq++)
			{
				int f = sq & 7, r = sq >> 3;
				var knight = new System.Collections.Generic.List<int>();
				var king = new System.Collections.Generic.List<int>();
				Rays[sq] = new int[8][];
				for (int i = 0; i < 8; i++)
				{
					if (OnBoard(f + kn[i, 0], r + kn[i, 1])) knight.Add(f + kn[i, 0] + (r + kn[i, 1]) * 8);
					if (OnBoard(f + dirs[i, 0], r + dirs[i, 1])) king.Add(f + dirs[i, 0] + (r + dirs[i, 1]) * 8);
					var ray = new System.Collections.Generic.List<int>();
					for (int x = f + dirs[i, 0], y = r + dirs[i, 1]; OnBoard(x, y); x += dirs[i, 0], y += dirs[i, 1]) ray.Add(x + y * 8);
					Rays[sq][i] = ray.ToArray();
				}
				KnightTo[sq] = knight.ToArray();
				KingTo[sq] = king.ToArray();
			}
		}

		static bool OnBoard(int f, int r)
		{
			return f >= 0 && f < 8 && r >= 0 && r < 8;
		}

		/// <summary>
		/// The flag is the one the callers always pass (true); this engine has no mode it switches.
		/// </summary>
		public ChessEngine(bool init)
		{
			for (int i = 0; i <= MaxPly; i++) board[i] = new int[64];
			for (int i = 0; i < MaxPly; i++) { moves[i] = new int[256]; keys[i] = new int[256]; }
		}

		/// <summary>
		/// Best move for the side to move in fen after a search of depth plies (0: MAX_PLY plies).
		/// The second argument is not used (callers pass null).
		/// </summary>
		public string GetNextMove(string fen, object unused, int depth)
		{
			if (!ParseFen(fen)) return string.Empty;
			// Root moves, legal only, kept in the order of the last finished depth's best first.
			int count = Generate(0, false), legal = 0;
			int[] root = new int[count];
			for (int i = 0; i < count; i++) if (Make(0, moves[0][i])) root[legal++] = moves[0][i];
			if (legal == 0) return string.Empty;
			Array.Resize(ref root, legal);
			int best = root[0];
			int target = depth > 0 ? depth : Math.Max(1, MAX_PLY);
			clock = Stopwatch.StartNew();
			stopped = false;
			nodes = 0;
			for (int d = 1; d <= target && legal > 1; d++)
			{
				int score = SearchRoot(root, d);
				if (stopped) break;
				best = rootBest;
				Array.Copy(root, 0, root, 1, Array.IndexOf(root, best));
				root[0] = best;
				if (Math.Abs(score) > Mate - MaxPly) break;
			}
			return MoveText(best);
		}

		int SearchRoot(int[] root, int depth)
		{
			int alpha = -Mate - 1;
			rootBest = root[0];
			foreach (int m in root)
			{
				Make(0, m);
				int score = -Search(1, depth - 1, -Mate - 1, -alpha);
				if (stopped) return 0;
				if (score > alpha) { alpha = score; rootBest = m; }
			}
			return alpha;
		}

		int Search(int ply, int depth, int alpha, int beta)
		{
			if (depth <= 0 || ply >= MaxPly - 1) return Quiesce(ply, alpha, beta);
			if (TimeUp()) return 0;
			int count = Generate(ply, false), legal = 0;
			for (int i = 0; i < count; i++)
			{
				int m = PickNext(ply, i, count);
				if (!Make(ply, m)) continue;
				legal++;
				int score = -Search(ply + 1, depth - 1, -beta, -alpha);
				if (stopped) return 0;
				if (score >= beta) return beta;
				if (score > alpha) alpha = score;
			}
			if (legal == 0) return InCheck(ply) ? -Mate + ply : 0;
			return alpha;
		}

		// Captures and promotions only, until the position is quiet.
		int Quiesce(int ply, int alpha, int beta)
		{
			if (TimeUp()) return 0;
			int stand = Evaluate(ply);
			if (stand >= beta || ply >= MaxPly - 1) return stand >= beta ? beta : stand;
			if (stand > alpha) alpha = stand;
			int count = Generate(ply, true);
			for (int i = 0; i < count; i++)
			{
				int m = PickNext(ply, i, count);
				if (!Make(ply, m)) continue;
				int score = -Quiesce(ply + 1, -beta, -alpha);
				if (stopped) return 0;
				if (score >= beta) return beta;
				if (score > alpha) alpha = score;
			}
			return alpha;
		}

		bool TimeUp()
		{
			if ((++nodes & 1023) == 0 && clock.ElapsedMilliseconds > TimeLimitMs) stopped = true;
			return stopped;
		}

		// Selection sort step: moves the best-keyed remaining move (captures by victim, then attacker) to slot i.
		int PickNext(int ply, int i, int count)
		{
			int[] mv = moves[ply], k = keys[ply];
			int best = i;
			for (int j = i + 1; j < count; j++) if (k[j] > k[best]) best = j;
			int t = mv[i]; mv[i] = mv[best]; mv[best] = t;
			t = k[i]; k[i] = k[best]; k[best] = t;
			return mv[i];
		}

		// Pseudo-legal moves of the side to move at ply into moves[ply]; move = from | to << 6 | promotion << 12.
		int Generate(int ply, bool capturesOnly)
		{
			int[] b = board[ply];
			int s = side[ply], n = 0;
			for (int from = 0; from < 64; from++)
			{
				int pc = b[from] * s;
				if (pc <= 0) continue;
				if (pc == P)
				{
					int f = from & 7, to = from + 8 * s, toRank = to >> 3;
					bool promo = toRank == 0 || toRank == 7;
					if (b[to] == 0 && (!capturesOnly || promo))
					{
						n = AddPawn(ply, n, from, to, promo, 0);
						int startRank = s == 1 ? 1 : 6;
						if ((from >> 3) == startRank && b[to + 8 * s] == 0 && !capturesOnly) n = Add(ply, n, from, to + 8 * s, 0, 0);
					}
					for (int df = -1; df <= 1; df += 2)
					{
						if (f + df < 0 || f + df > 7) continue;
						int t = to + df;
						if (b[t] * s < 0) n = AddPawn(ply, n, from, t, promo, Value[-b[t] * s]);
						else if (t == ep[ply] && b[t - 8 * s] == -P * s) n = Add(ply, n, from, t, 0, Value[P]);
					}
				}
				else if (pc == N || pc == K)
				{
					foreach (int to in pc == N ? KnightTo[from] : KingTo[from])
					{
						if (b[to] * s > 0 || (capturesOnly && b[to] == 0)) continue;
						n = Add(ply, n, from, to, 0, b[to] == 0 ? 0 : Value[-b[to] * s]);
					}
				}
				else
				{
					int first = pc == B ? 4 : 0, last = pc == R ? 4 : 8;
					for (int d = first; d < last; d++)
					{
						foreach (int to in Rays[from][d])
						{
							if (b[to] * s > 0) break;
							if (b[to] != 0) { n = Add(ply, n, from, to, 0, Value[-b[to] * s]); break; }
							if (!capturesOnly) n = Add(ply, n, from, to, 0, 0);
						}
					}
				}
			}
			if (!capturesOnly)
			{
				int home = s == 1 ? 4 : 60, c = castling[ply] >> (s == 1 ? 0 : 2);
				if (b[home] == K * s && !Attacked(b, home, -s))
				{
					if ((c & 1) != 0 && b[home + 3] == R * s && b[home + 1] == 0 && b[home + 2] == 0
						&& !Attacked(b, home + 1, -s)) n = Add(ply, n, home, home + 2, 0, 0);
					if ((c & 2) != 0 && b[home - 4] == R * s && b[home - 1] == 0 && b[home - 2] == 0 && b[home - 3] == 0
						&& !Attacked(b, home - 1, -s)) n = Add(ply, n, home, home - 2, 0, 0);
				}
			}
			return n;
		}

		int AddPawn(int ply, int n, int from, int to, bool promo, int victim)
		{
			if (!promo) return Add(ply, n, from, to, 0, victim);
			for (int p = Q; p >= N; p--) n = Add(ply, n, from, to, p, victim + Value[p]);
			return n;
		}

		int Add(int ply, int n, int from, int to, int promo, int gain)
		{
			if (n == moves[ply].Length) { Array.Resize(ref moves[ply], n * 2); Array.Resize(ref keys[ply], n * 2); }
			moves[ply][n] = from | to << 6 | promo << 12;
			// Gains first; among equal gains the cheaper mover first.
			keys[ply][n] = gain * 8 - Math.Abs(board[ply][from]);
			return n + 1;
		}

		/// <summary>
		/// Plays move m on ply's position into ply + 1; false when it leaves the mover's king attacked.
		/// </summary>
		bool Make(int ply, int m)
		{
			int[] b = board[ply + 1];
			Array.Copy(board[ply], b, 64);
			int s = side[ply], from = m & 63, to = (m >> 6) & 63, promo = m >> 12, pc = b[from];
			b[to] = promo != 0 ? promo * s : pc;
			b[from] = 0;
			ep[ply + 1] = -1;
			if (pc == P * s)
			{
				if (to == ep[ply]) b[to - 8 * s] = 0;
				if (Math.Abs(to - from) == 16) ep[ply + 1] = from + 8 * s;
			}
			if (pc == K * s && Math.Abs(to - from) == 2)
			{
				int rookFrom = to > from ? from + 3 : from - 4, rookTo = (from + to) / 2;
				b[rookTo] = b[rookFrom];
				b[rookFrom] = 0;
			}
			castling[ply + 1] = castling[ply] & CastleKeep(from) & CastleKeep(to);
			side[ply + 1] = -s;
			int king = Array.IndexOf(b, K * s);
			return king >= 0 && !Attacked(b, king, -s);
		}

		static int CastleKeep(int sq)
		{
			switch (sq)
			{
				case 4: return ~3;
				case 7: return ~1;
				case 0: return ~2;
				case 60: return ~12;
				case 63: return ~4;
				case 56: return ~8;
			}
			return ~0;
		}

		bool InCheck(int ply)
		{
			int king = Array.IndexOf(board[ply], K * side[ply]);
			return king >= 0 && Attacked(board[ply], king, -side[ply]);
		}

		/// <summary>Whether side "by" (1 white, -1 black) attacks square sq.</summary>
		static bool Attacked(int[] b, int sq, int by)
		{
			int f = sq & 7, r = (sq >> 3) - by;
			if (r >= 0 && r < 8)
			{
				if (f > 0 && b[r * 8 + f - 1] == P * by) return true;
				if (f < 7 && b[r * 8 + f + 1] == P * by) return true;
			}
			foreach (int t in KnightTo[sq]) if (b[t] == N * by) return true;
			foreach (int t in KingTo[sq]) if (b[t] == K * by) return true;
			for (int d = 0; d < 8; d++)
			{
				int slider = d < 4 ? R * by : B * by;
				foreach (int t in Rays[sq][d])
				{
					if (b[t] == 0) continue;
					if (b[t] == slider || b[t] == Q * by) return true;
					break;
				}
			}
			return false;
		}

		/// <summary>Material plus a little placement, from the side to move's view.</summary>
		int Evaluate(int ply)
		{
			int[] b = board[ply];
			int heavy = 0, score = 0;
			for (int sq = 0; sq < 64; sq++) if (b[sq] != 0 && Math.Abs(b[sq]) != P && Math.Abs(b[sq]) != K) heavy += Value[Math.Abs(b[sq])];
			for (int sq = 0; sq < 64; sq++)
			{
				if (b[sq] == 0) continue;
				int s = Math.Sign(b[sq]), t = b[sq] * s, f = sq & 7, r = s == 1 ? sq >> 3 : 7 - (sq >> 3);
				int centre = Math.Min(f, 7 - f) + Math.Min(r, 7 - r), v = Value[t];
				switch (t)
				{
					case P: v += (r - 1) * 5 + ((f == 3 || f == 4) && r >= 3 ? 12 : 0); break;
					case N: v += centre * 8 - 15; break;
					case B: v += centre * 4; break;
					case R: v += r == 6 ? 20 : 0; break;
					case Q: v += centre * 2; break;
					case K: v += heavy <= 1300 ? centre * 10 : (r == 0 ? (f <= 2 || f >= 6 ? 20 : 0) : -r * 15); break;
				}
				score += v * s;
			}
			return score * side[ply];
		}

		bool ParseFen(string fen)
		{
			if (string.IsNullOrEmpty(fen)) return false;
			string[] parts = fen.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return false;
			string[] ranks = parts[0].Split('/');
			if (ranks.Length != 8) return false;
			int[] b = board[0];
			Array.Clear(b, 0, 64);
			for (int i = 0; i < 8; i++)
			{
				int f = 0;
				foreach (char c in ranks[i])
				{
					if (char.IsDigit(c)) { f += c - '0'; continue; }
					int t = "pnbrqk".IndexOf(char.ToLowerInvariant(c)) + 1;
					if (t == 0 || f > 7 || (t == P && (i == 0 || i == 7))) return false;
					b[(7 - i) * 8 + f++] = char.IsUpper(c) ? t : -t;
				}
				if (f != 8) return false;
			}
			if (Array.IndexOf(b, K) < 0 || Array.IndexOf(b, -K) < 0) return false;
			side[0] = parts.Length > 1 && parts[1] == "b" ? -1 : 1;
			castling[0] = 0;
			string c4 = parts.Length > 2 ? parts[2] : "-";
			for (int i = 0; i < 4; i++) if (c4.IndexOf("KQkq"[i]) >= 0) castling[0] |= 1 << i;
			ep[0] = -1;
			if (parts.Length > 3 && parts[3].Length == 2 && parts[3][0] >= 'a' && parts[3][0] <= 'h' && (parts[3][1] == '3' || parts[3][1] == '6'))
				ep[0] = parts[3][0] - 'a' + (parts[3][1] - '1') * 8;
			return true;
		}

		static string MoveText(int m)
		{
			int from = m & 63, to = (m >> 6) & 63, promo = m >> 12;
			return Square(from) + Square(to) + (promo != 0 ? "  NBRQ"[promo].ToString() : string.Empty);
		}

		static string Square(int sq)
		{
			return ((char)('a' + (sq & 7))).ToString() + (char)('1' + (sq >> 3));
		}
	}
}
