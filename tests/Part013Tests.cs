/*
 * Checks the sprite pipeline end to end. Binary atlas and animation files are written in memory
 * with BinaryWriter and parsed by TextureAtlas and AnimInfo. An AnimationController then drives a
 * MultiSprite frame by frame through each play mode, and Hero sprites loaded from resources are
 * checked for their meshes, their shared atlas material and their attachables. EngineLoop.Reset
 * runs before and after each test, so no objects or time carry over between tests. Run is the
 * shared driver: it steps the engine, updates the controller and keeps only the frames the sprite
 * changed to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BelmeZa;
using UnityEngine;
using Xunit;
using PlayMode = BelmeZa.AnimationController.PlayMode;

public class Part013Tests : IDisposable
{
	public Part013Tests() { EngineLoop.Reset(); }
	public void Dispose() { EngineLoop.Reset(); }

	// Atlas version 6 (glow, cell space, ratio 0.5), one page of two cells, the second rotated.
	static byte[] Atlas()
	{
		var lStream = new MemoryStream();
		var w = new BinaryWriter(lStream);
		w.Write(1096046409u); w.Write((ushort)6); w.Write((ushort)4); w.Write((byte)1);
		// The 0.5 ratio scales every cell's stored rectangle: cell 0's 100, 40, 64, 32 are read
		// back as 50, 20, 32, 16.
		w.Write((byte)1); w.Write((ushort)2); w.Write(0.5f); w.Write(Encoding.ASCII.GetBytes("hero"));
		w.Write((ushort)2);
		// Each array is id, rotation flag, x, y, width, height; the second cell's flag of 1 makes
		// it the rotated one.
		foreach (var c in new[] { new ushort[] { 7, 0, 100, 40, 64, 32 }, new ushort[] { 8, 1, 200, 0, 20, 10 } })
		{
			w.Write(c[0]); w.Write((byte)c[1]); w.Write((byte)0); w.Write(c[2]); w.Write(c[3]);
			w.Write((short)-2); w.Write((short)3); w.Write(c[4]); w.Write(c[4]); w.Write(c[5]); w.Write(c[5]);
		}
		return lStream.ToArray();
	}

	// Animation version 8 at 10 fps: three frames (0, 0.1, 0.2 s) of one cell and one attach point.
	static byte[] Anim(string aAttachName = "hand")
	{
		var lStream = new MemoryStream();
		var w = new BinaryWriter(lStream);
		// With three keys at 10 fps, the parsed m_AnimLen is 3 / 10 = 0.3 s and key 2 sits at 2 /
		// 10 = 0.2 s.
		w.Write(0x41574946u); w.Write((ushort)8); w.Write((byte)1); w.Write(3u); w.Write((byte)10); w.Write(3u);
		for (int i = 0; i < 3; i++)
		{
			w.Write((ushort)i); w.Write((ushort)2);
			// Per-key bounds, where only the third value grows with i, so the global bounds come
			// out as -10, -20, 32 (30 + 2) and 40.
			foreach (float f in new[] { -10f, -20f, 30f + i, 40f }) w.Write(f);
			foreach (short cell in new short[] { 0, -1 })
			{
				w.Write(cell);
				// The first four terms are fixed point over 2048 (4096 reads as 2, -1024 as -0.5)
				// and the last two are taken as they are. Key 1's entry therefore parses to { 2,
				// 0, 0, -0.5, 100, -50 }, and m_ScaledMat is that matrix times 0.01.
				foreach (short m in new short[] { 4096, 0, 0, -1024, (short)(100 * i), -50 }) w.Write(m);
				w.Write((byte)1);
			}
		}
		// One attach point: a ushort length, the ASCII name, then three shorts, the last two of
		// which become its offset (5, -6).
		w.Write((byte)1); w.Write((ushort)aAttachName.Length); w.Write(Encoding.ASCII.GetBytes(aAttachName)); w.Write((short)0); w.Write((short)5); w.Write((short)-6);
		w.Write((ushort)1); w.Write("extra"); w.Write((ushort)9);
		w.Write(0x41574946u);
		return lStream.ToArray();
	}

	static AnimInfo LoadAnim()
	{
		var lInfo = new AnimInfo();
		lInfo.Load(Anim());
		return lInfo;
	}

	// A sprite that only shows the frames the test's controller gives it: disabled, it loads and plays nothing itself.
	static MultiSprite Sprite()
	{
		var lSprite = new GameObject("Sprite").AddComponent<MultiSprite>();
		lSprite.enabled = false;
		return lSprite;
	}

	// A sprite of the Hero assets (MultiSprite/Hero/<tier>).
	static MultiSprite Hero(string aName)
	{
		var lSprite = new GameObject(aName).AddComponent<MultiSprite>();
		lSprite.m_AtlasRData = new RData("MultiSprite/Hero", "HeroAtlas", typeof(TextAsset));
		lSprite.m_TextureRData = new RData("MultiSprite/Hero", "HeroTexture", typeof(Texture2D));
		lSprite.m_AnimRData = new RData("MultiSprite/Hero", "HeroAnim", typeof(TextAsset));
		return lSprite;
	}

	// Runs frames, feeding the controller each one; returns the frames the sprite showed.
	static List<int> Run(AnimationController aController, MultiSprite aSprite, int aFrames)
	{
		var lShown = new List<int>();
		for (int i = 0; i < aFrames; i++)
		{
			EngineLoop.Step();
			aController.Update();
			// Only changes are recorded, so a frame held for several steps appears once, and lists
			// such as { 0, 1, 2 } show order, not duration.
			if (lShown.Count == 0 || lShown[lShown.Count - 1] != aSprite.m_CurrentFrame) lShown.Add(aSprite.m_CurrentFrame);
		}
		return lShown;
	}

	[Fact]
	public void AtlasAndAnimationParseAndPlayInEveryModeWithFrameEvents()
	{
		var lAtlas = new TextureAtlas();
		lAtlas.Load(Atlas(), new Texture2D(512, 256));
		Assert.True(lAtlas.m_HasGLow);
		Assert.Equal(2u, lAtlas.m_CellSpace);
		Assert.Equal(new ushort[] { 50, 20, 32, 16 }, new[] { lAtlas.m_Cells[0].m_X, lAtlas.m_Cells[0].m_Y, lAtlas.m_Cells[0].m_Width, lAtlas.m_Cells[0].m_Height });
		Assert.Equal(50f / 512f, lAtlas.m_PreCalcUVs[0], 5);
		// V is flipped from the top of the 256-high texture: 1 - 20 / 256 = 236 / 256.
		Assert.Equal(236f / 256f, lAtlas.m_PreCalcUVs[1], 5);
		Assert.Equal(10f / 256f - 0.5f / 256f, lAtlas.m_PreCalcUVs[6], 5);
		Assert.Same(lAtlas.m_Texture, lAtlas.m_Material.mainTexture);

		AnimInfo lInfo = LoadAnim();
		Assert.Equal(0.3f, lInfo.m_AnimLen, 5);
		Assert.Equal(0.2f, lInfo.m_FramePool[2].m_Time, 5);
		AnimInfo.MatrixAnimationFrame lFrame = lInfo.m_MatrixAnimationFrameVec[1].m_Frames[1];
		Assert.True(lFrame.m_CellIdx.m_IsAttachPoint);
		Assert.Equal(new[] { 2f, 0f, 0f, -0.5f, 100f, -50f }, lFrame.m_Mat);
		Assert.Equal(new[] { 0.02f, 0f, 0f, -0.005f, 1f, -0.5f }, lFrame.m_ScaledMat);
		Assert.Equal(new[] { -10f, -20f, 32f, 40f }, lInfo.m_AnimationGlobalMinMax);
		Assert.Equal(0, lInfo.GetAttachPointIndex("hand"));
		Assert.Equal(new Vector2(5f, -6f), lInfo.m_AttachPointOffset[0]);

		MultiSprite lSprite = Sprite();
		var lController = new AnimationController(lSprite, lInfo, 1f);
		int lFirst = 0, lLast = 0;
		lController.OnFirstFrameTriggered = () => lFirst++;
		lController.OnLastFrameTriggered = () => lLast++;

		lController.Play(PlayMode.PLAYMODE_ONCE);
		Assert.Equal(new[] { 0, 1, 2 }, Run(lController, lSprite, 25));
		Assert.Equal(1, lLast);

		lController.Play(PlayMode.PLAYMODE_LOOP);
		// LOOP wraps from frame 2 back to 0; its two passes through frame 2 raise lLast from 1 to
		// 3.
		Assert.Equal(new[] { 0, 1, 2, 0, 1, 2, 0 }, Run(lController, lSprite, 35));
		Assert.Equal(3, lLast);

		lController.Play(PlayMode.PLAYMODE_PING_PONG);
		// PING_PONG runs 0, 1, 2 and back to 0, then stops. It adds one last-frame hit (4), and
		// the first-frame callback fires once, on the return to 0, since ONCE and LOOP never
		// raised it.
		Assert.Equal(new[] { 0, 1, 2, 1, 0 }, Run(lController, lSprite, 50));
		Assert.Equal(new[] { 4, 1 }, new[] { lLast, lFirst });

		lController.AnimTimeScale = 1f;
		lController.Play(PlayMode.PLAYMODE_PING_PONG_LOOP);
		Assert.Equal(new[] { 0, 1, 2, 1, 0, 1 }, Run(lController, lSprite, 40));
		Assert.Equal(new[] { 5, 2 }, new[] { lLast, lFirst });
	}

	[Fact]
	public void MultiSpritesShareTheirAtlasAndDrawTheirFramesWithTheirAttachables()
	{
		// The stand-in's 1080-pixel screen picks the SD tier; HD is the main one (index 0).
		MultiSprite.GetConfig().m_UseMultiSpriteResolution = true;
		try
		{
			MultiSprite lHero = Hero("Hero"), lOther = Hero("Other");
			Transform lSword = new GameObject("Sword").transform;
			lSword.SetParent(lHero.transform);
			lHero.AttachMultiSprite("hand", new AttachGameObject(lSword));
			lOther.AttachMultiSprite("hand", new AttachSprite(UnityEngine.Sprite.Create(new Texture2D(), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f)), new Material(MultiSprite.GetDefaultShader())));
			EngineLoop.Step();

			// The cell at its exported size (the texture is at half size) and offset, through the frame's matrix.
			Vector3[] lVertices = lHero.GetComponent<MeshFilter>().mesh.vertices;
			Assert.Equal(4, lVertices.Length);
			Assert.True(lVertices[0] == new Vector3(-0.04f, -0.515f, 0f) && lVertices[3] == new Vector3(1.24f, -0.675f, 0f));
			// The sword follows the attach point, scaled from the main tier to SD.
			Assert.True(lSword.localPosition == new Vector3(0f, -0.5f, 0.25f));
			Assert.True(lSword.localScale == new Vector3(1f, -0.25f, 0.5f));
			// The sprite is a quad of its own material at the attach point's offset; the atlas is shared.
			lVertices = lOther.GetComponent<MeshFilter>().mesh.vertices;
			Material[] lMaterials = lOther.GetComponent<MeshRenderer>().sharedMaterials;
			Assert.Equal(8, lVertices.Length);
			Assert.True(lVertices[4] == new Vector3(0.06f, -0.46f, 0f));
			Assert.Equal(2, lMaterials.Length);
			Assert.Same(lHero.GetComponent<MeshRenderer>().sharedMaterial, lMaterials[0]);

			EngineLoop.Step(6);
			Assert.Equal(1, lHero.m_CurrentFrame);
			Assert.Equal(1f, lSword.localPosition.x, 5);
		}
		finally
		{
			// The config is static and read by every MultiSprite, so it is turned back off even
			// when an assertion fails.
			MultiSprite.GetConfig().m_UseMultiSpriteResolution = false;
		}
	}

	[Fact]
	public void PlayingAgainMidAnimationRestartsFromTheFirstFrame()
	{
		MultiSprite lSprite = Sprite();
		var lController = new AnimationController(lSprite, LoadAnim(), 1f);
		lController.Play(PlayMode.PLAYMODE_LOOP);
		Run(lController, lSprite, 13);
		Assert.Equal(2, lSprite.m_CurrentFrame);
		lController.Play(PlayMode.PLAYMODE_ONCE);
		Assert.Equal(new[] { 0, 1, 2 }, Run(lController, lSprite, 14));
	}

	[Fact]
	public void SetAnimPositionPlaysOnFromTheKeyShowingThatFrame()
	{
		// The keys show the frames in reverse order: frame 2 is the first key's.
		AnimInfo lInfo = LoadAnim();
		for (int i = 0; i < 3; i++) lInfo.m_FramePool[i].m_Data.m_Index = (uint)(2 - i);
		MultiSprite lSprite = Sprite();
		var lController = new AnimationController(lSprite, lInfo, 1f);
		lController.Play(PlayMode.PLAYMODE_ONCE);
		Assert.Equal(new[] { 2, 1, 0 }, Run(lController, lSprite, 13));
		// SetAnimPosition(2) seeks to the key that shows frame 2, which is key 0 after the rewrite
		// above, so playback restarts and shows 2, 1, 0 again.
		lController.SetAnimPosition(2);
		Assert.Equal(new[] { 2, 1, 0 }, Run(lController, lSprite, 25));
	}

	[Fact]
	public void LongAttachPointNamesAreCutWithoutShiftingTheReadsAfterThem()
	{
		var lInfo = new AnimInfo();
		lInfo.Load(Anim(new string('n', 300)));
		// Only 255 characters are kept as the name, yet the offset after it still reads (5, -6),
		// so the reader consumed all 300 name bytes.
		Assert.Equal(0, lInfo.GetAttachPointIndex(new string('n', 255)));
		Assert.Equal(new Vector2(5f, -6f), lInfo.m_AttachPointOffset[0]);
	}
}
