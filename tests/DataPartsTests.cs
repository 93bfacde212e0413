/*
 * End-to-end checks of small standalone parts, all in one xUnit collection so that they share
 * static program state safely. They cover LZMA compression round trips, BinaryExtensions' typed
 * arrays and TNet.ObscuredInt hiding. The last three tests build small UI setups directly, each
 * after StandInPlayer.Reset: MenuTable row layout and scrolling, a Fx_PanelAlpha fade, and
 * BubbleInfoUGUI's static text call. Those tests advance time with StandInPlayer.Frame, because
 * destruction and per-frame updates only take effect there.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one after another rather than in parallel, which these tests
/// need because they reset and drive the shared static StandInPlayer and PlayerPrefs state.
/// </summary>
[Collection("Program")]
public class DataPartsTests
{
	[Fact]
	public void LzmaRoundTrips()
	{
		byte[] prefix = { 7, 8, 9 };
		// Sizes run from empty through one byte to a large buffer, so each compress and decompress
		// path sees both edge and bulk input.
		foreach (int size in new[] { 0, 1, 1000, 200000 })
		{
			// The cast binds to the whole expression, and ^ binds looser than % and /, so the
			// value is (i*i % 251) ^ (i / 7) truncated to a byte; for i = 10 that is 100 ^ 1 =
			// 101, a pattern that is not constant.
			byte[] data = Enumerable.Range(0, size).Select(i => (byte)(i * i % 251 ^ i / 7)).ToArray();
			Assert.Equal(data, LZMA.Decompress(LZMA.Compress(data)));
			// With a prefix the compressed block begins with those three bytes, and decompressing
			// from offset 3 skips them.
			byte[] block = LZMA.Compress(data, prefix);
			Assert.Equal(prefix, block.Take(3));
			Assert.Equal(data, LZMA.Decompress(block, 3));
			// The stream overload compresses from the stream's current position, so the leading
			// bytes 1 and 2 must not appear in the result.
			MemoryStream input = new MemoryStream(new byte[] { 1, 2 }.Concat(data).ToArray());
			input.Position = 2;
			Assert.Equal(data, LZMA.Decompress(LZMA.Compress(input, prefix).ToArray(), 3));
		}
		LZMA lz = new LZMA();
		// Each BeginWriting starts the buffer over, so only "kept" reaches Compress and comes back
		// as the single string read.
		lz.BeginWriting().Write("dropped");
		lz.BeginWriting().Write("kept");
		Assert.Equal("kept", new BinaryReader(new MemoryStream(LZMA.Decompress(lz.Compress()))).ReadString());
		// Input too short to decode gives null rather than an exception, both for a four-byte
		// buffer and for a nine-byte buffer read from offset 5.
		Assert.Null(LZMA.Decompress(new byte[4]));
		Assert.Null(LZMA.Decompress(new byte[9], 5));
	}

	[Fact]
	public void BinaryExtensionsReadsBackWhatItWrote()
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		// One call mixes int, string, null, Vector3, int[] and float; ReadArray must give back
		// each value with its type.
		bw.WriteArray(5, "a", null, new Vector3(1, 2, 3), new int[] { 4, 300 }, 2.5f);
		bw.WriteArray();
		bw.WriteArray(Enumerable.Range(0, 300).Cast<object>().ToArray());
		bw.WriteArray("b");
		ms.Position = 0;
		BinaryReader r = new BinaryReader(ms);
		Assert.Equal(new object[] { 5, "a", null, new Vector3(1, 2, 3), new int[] { 4, 300 }, 2.5f }, r.ReadArray());
		Assert.Null(r.ReadArray());
		// 299 is the last of the 300 values, so the whole long array was read.
		Assert.Equal(299, r.ReadArray()[299]);
		// Arguments passed to ReadArray come first in the result, ahead of the values read from
		// the stream.
		Assert.Equal(new object[] { "x", "b" }, r.ReadArray("x"));
		Assert.Equal(new object[] { 0, 1, 2 }, BinaryExtensions.CombineArrays(0, 1, 2));
		// Malformed or truncated input throws InvalidDataException for both overloads, so callers
		// never get a partial array.
		Assert.Throws<InvalidDataException>(() => new BinaryReader(new MemoryStream(new byte[] { 3, 0, 0 })).ReadArray());
		Assert.Throws<InvalidDataException>(() => new BinaryReader(new MemoryStream(new byte[] { 255, 255, 255, 255, 255 })).ReadArray("x"));
	}

	[Fact]
	public void ObscuredIntRestoresWhatItHid()
	{
		// The list includes both int extremes, so hiding and revealing must not overflow at either
		// end.
		foreach (int v in new[] { 0, 1, -1, 123456789, int.MinValue, int.MaxValue })
		{
			TNet.ObscuredInt o = new TNet.ObscuredInt(v);
			Assert.Equal(v, (int)o);
			// Setting revealed replaces the value, and ToString shows the revealed value, not the
			// obscured one.
			o.revealed = v ^ 0x5A5A5A5;
			Assert.Equal(v ^ 0x5A5A5A5, o.revealed);
			Assert.Equal((v ^ 0x5A5A5A5).ToString(), o.ToString());
		}
		// For this value, the stored obscured form differs from the plain int.
		Assert.NotEqual(123456789, new TNet.ObscuredInt(123456789).obscured);
	}

	[Fact]
	public void MenuTablePlacesRemovesAndScrolls()
	{
		StandInPlayer.Reset();
		MenuTable t = new GameObject("table").AddComponent<MenuTable>();
		t.root_table = new GameObject("root").transform;
		t.root_table.localPosition = new Vector3(0, 10, 0);
		t.table_frame_sprite = new GameObject("frame").AddComponent<UISprite>();
		t.table_frame_sprite.height = 300;
		t.table_scroll = new GameObject("scroll").AddComponent<UIScrollBar>();
		// With these arguments each row is 125 units below the last (100 high plus a 25 gap), so
		// item i sits at y = -125 * i.
		t.Init(1, 5, new Vector2(200, 100), new Vector2(0, 25));
		GameObject[] items = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			items[i] = new GameObject("item" + i);
			// Each item starts at the root's world position, and AddItem parents it under
			// root_table and moves it to its row.
			items[i].transform.position = t.root_table.position;
			t.AddItem(items[i]);
			Assert.Equal(-125f * i, items[i].transform.localPosition.y);
			Assert.Same(t.root_table, items[i].transform.parent);
		}
		// Removing item 1 moves the later rows up one step, so items 0, 2 and 3 end at 0, -125 and
		// -250.
		t.RemoveItem(items[1]);
		Assert.Equal(new[] { 0f, -125f, -250f }, new[] { 0, 2, 3 }.Select(i => items[i].transform.localPosition.y));
		t.table_scroll.value = 0.5f;
		StandInPlayer.Frame();
		// The removed item counts as null only after a frame has passed, because destruction
		// happens at the end of a frame.
		Assert.True(items[1] == null);
		// Three rows take 375 units against a 300-unit frame, so the bar is 300 / 375 = 0.8 of the
		// track.
		Assert.Equal(0.8f, t.table_scroll.barSize, 4);
		// A scroll value of 0.5 moves the root by half of the 75-unit overflow: 10 + 37.5 = 47.5.
		Assert.Equal(10f + 37.5f, t.root_table.localPosition.y, 4);
		t.RemoveAllItems();
		StandInPlayer.Frame();
		Assert.True(items[0] == null && items[3] == null);
		Assert.Equal(1f, t.table_scroll.barSize);
		// With no rows left, the bar is full size and the root returns to its starting y of 10.
		Assert.Equal(10f, t.root_table.localPosition.y);
	}

	[Fact]
	public void PanelFadeEndsAtItsTarget()
	{
		StandInPlayer.Reset();
		GameObject menus = new GameObject("mm");
		menus.SetActive(false);
		Fx_PanelAlpha fx = new GameObject("popup").AddComponent<Fx_PanelAlpha>();
		fx.menuShared = menus.AddComponent<MenuManager>();
		fx.panel = fx.gameObject.AddComponent<UIPanel>();
		fx.panel_to_disable = new GameObject("host").AddComponent<UIPanel>();
		fx.panel_to_disable.gameObject.AddComponent<MenuScreen>().button_back = new GameObject("back");
		fx.Fade(false, 100f, true);
		StandInPlayer.Frame();
		// After one frame the fade is already finished: full alpha, and the host panel is hidden.
		Assert.Equal(1f, fx.panel.alpha);
		Assert.False(fx.panel_to_disable.gameObject.activeSelf);
		// Once the fade is over, later changes stay.
		fx.menuShared.animation_in_progress = true;
		fx.panel_to_disable.gameObject.SetActive(true);
		StandInPlayer.Frame();
		Assert.True(fx.menuShared.animation_in_progress);
		Assert.True(fx.panel_to_disable.gameObject.activeSelf);
	}

	[Fact]
	public void BubbleOverlayMadeAgainAfterTheFirstIsDestroyedShowsText()
	{
		StandInPlayer.Reset();
		// The second round checks that the static s_ShowText reaches the new bubble after the
		// first one was destroyed.
		for (int i = 0; i < 2; i++)
		{
			BubbleInfoUGUI b = new GameObject("bubble").AddComponent<BubbleInfoUGUI>();
			b.m_Text = new GameObject("text").AddComponent<Text>();
			BubbleInfoUGUI.s_ShowText("hi " + i);
			Assert.Equal("hi " + i, b.m_Text.text);
			UnityEngine.Object.DestroyImmediate(b.gameObject);
		}
	}
}
