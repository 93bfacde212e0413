// Stand-in for NGUI's NGUIText: only the markup stripping of chat text.
using System.Text;

public static class NGUIText
{
	// Removes NGUI's markup: [RRGGBB] and [RRGGBBAA] colours, [-], [b] [i] [u] [s] [sub] [sup] [c] with their
	// closing tags, [url=...] and [/url]. Any other bracketed text is kept.
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			if (text[i] == '[')
			{
				int close = text.IndexOf(']', i + 1);
				if (close > i && IsSymbol(text.Substring(i + 1, close - i - 1)))
				{
					i = close + 1;
					continue;
				}
			}
			sb.Append(text[i]);
			i++;
		}
		return sb.ToString();
	}

	static bool IsSymbol(string s)
	{
		switch (s.ToLowerInvariant())
		{
		case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
		case "sub": case "/sub": case "sup": case "/sup": case "c": case "/c": case "/url":
			return true;
		}
		if (s.StartsWith("url=")) return true;
		if (s.Length != 6 && s.Length != 8) return false;
		foreach (char ch in s)
		{
			if (!System.Uri.IsHexDigit(ch)) return false;
		}
		return true;
	}
}
