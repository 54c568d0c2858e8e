/*
 * Parses a binary animation blob into per-frame sprite instance data and a linked list of key
 * frames, then precomputes unit-scaled transforms. Load checks the input, runs LoadIwa, then
 * ApplyScale, which depends on the frames LoadIwa has just built. LoadIwa checks a header, reads
 * every stored frame with its instances, and builds one key frame per stored frame. It chains
 * those keys left and right under a single curve and then reads the named attach points.
 * AnimationController walks the resulting key list by time, and AnimInfoManager shares loaded
 * instances between users.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelmeZa.Logging;
using ObreVik.IO;
using UnityEngine;

namespace BelmeZa
{

public class AnimInfo
{
    private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AnimInfo).ToString());

    /// <summary>
    /// Sentinel index meaning "no key": it ends the left/right key chains and marks a curve with no
    /// head key; it is the largest ushort value.
    /// </summary>
    public const ushort NULL_KEY = 65535;
    private const ushort ATTACH_POINT_NAME_LIMIT = 256;

    /// <summary>
    /// Checked both as the first four bytes and as the last four; a mismatch at the start aborts
    /// the load, while one at the end only logs a warning.
    /// </summary>
    private const uint IWA_MAGIC = 0x41574946;
    /// <summary>
    /// Only versions 7 and 8 load; version 8 adds a block after the attach points that is read and
    /// skipped.
    /// </summary>
    private const ushort IWA_MIN_VERSION = 7;
    private const ushort IWA_MAX_VERSION = 8;

    public enum CurveUsage
    {
        GENERIC,
        CELL_ANIMATION,
        TRANSLATION_X,
        TRANSLATION_Y,
        ROTATION,
        ANCHOR_X,
        ANCHOR_Y,
        SCALE,
        SCALE_X,
        SCALE_Y,
        COLOR,
        SKEW_X,
        SKEW_Y
    }

    public enum DataType
    {
        DATATYPE_UI32,
        DATATYPE_1FLOAT,
        DATATYPE_COLOR,
        DATATYPE_MATRIX
    }

    public enum Interpolation
    {
        INTERPOLATION_NONE,
        INTERPOLATION_LINEAR,
        INTERPOLATION_QUADRATIC,
        INTERPOLATION_CUBIC
    }

    /// <summary>
    /// Order of the four bounds slots: indices 0 and 1 hold minimums and 2 and 3 maximums, matching
    /// how LoadIwa merges them with Math.Min and Math.Max.
    /// </summary>
    public enum MinMaxIndex
    {
        MIN_X,
        MIN_Y,
        MAX_X,
        MAX_Y,
        MIN_MAX_INDEX_COUNT
    }

    /// <summary>
    /// Decoded cell reference of one instance; after loading m_CellIndex is never negative, and
    /// m_IsAttachPoint tells whether it indexes an attach point or a cell.
    /// </summary>
    public class CellIndex
    {
        public bool m_IsAttachPoint;
        public short m_CellIndex;
    }

    /// <summary>
    /// One drawn instance within a frame: its raw six-value transform, a unit-scaled copy filled by
    /// ApplyScale, and its colour terms.
    /// </summary>
    public class MatrixAnimationFrame
    {
        public Color m_ColorAdd;
        public Color32 m_ColorModulate;
        public CellIndex m_CellIdx = new CellIndex();
        public float[] m_Mat = new float[6];
        public float[] m_ScaledMat = new float[6];
    }

    /// <summary>
    /// One stored frame holding m_InstanceCount instances and that frame's bounds box in
    /// MinMaxIndex order.
    /// </summary>
    public class MatrixAnimationFrameArray
    {
        public uint m_InstanceCount;
        public List<MatrixAnimationFrame> m_Frames;
        public float[] m_MinMax = new float[4];
    }

    public class FrameData
    {
        public uint m_Index;
        public float[] m_ControlPoint = new float[4];

        public FrameData() : this(0u)
        {
        }

        public FrameData(uint aIndex)
        {
            m_Index = aIndex;
        }
    }

    /// <summary>
    /// Node of a doubly linked list kept in m_FramePool: m_KeyLeft and m_KeyRight are indices into
    /// that pool, with NULL_KEY at the ends, and m_Time is in seconds.
    /// </summary>
    public class KeyFrame
    {
        public float m_Time;
        public ushort m_CurveIndex;
        public ushort m_KeyLeft = NULL_KEY;
        public ushort m_KeyRight = NULL_KEY;
        public bool m_Active = true;
        public FrameData m_Data = new FrameData();
    }

    /// <summary>
    /// A curve only points at its first key through m_KeyFrameHorizontalHead; the remaining keys
    /// are reached by following m_KeyRight.
    /// </summary>
    public class AnimCurve
    {
        public DataType m_Type;
        public Interpolation m_Interpolation;
        public CurveUsage m_Usage;
        public ushort m_KeyFrameHorizontalHead;
        public bool m_Active;

        public AnimCurve()
        {
            m_Type = DataType.DATATYPE_UI32;
            m_Interpolation = Interpolation.INTERPOLATION_NONE;
            m_Usage = CurveUsage.GENERIC;
            m_KeyFrameHorizontalHead = NULL_KEY;
            m_Active = true;
        }
    }

    /// <summary>
    /// Length in seconds, taken from the header frame count and FPS rather than from the stored
    /// frames.
    /// </summary>
    public float m_AnimLen;
    /// <summary>
    /// Number of stored frame records, which is also the number of key frames built; it may differ
    /// from m_RealFrameCount.
    /// </summary>
    public uint m_FrameCount;
    public List<MatrixAnimationFrameArray> m_MatrixAnimationFrameVec;
    /// <summary>
    /// Indexed by key number; for loaded data key i is built from stored frame i, and its
    /// m_Data.m_Index is i too.
    /// </summary>
    public List<KeyFrame> m_FramePool;
    /// <summary>
    /// Overwritten by each instance as it is read, so after loading it holds the flag of the last
    /// instance read.
    /// </summary>
    public byte m_IsIdentityColor;
    public List<AnimCurve> m_AnimCurves;
    /// <summary>
    /// Running bounds over all frames, merged slot by slot as each frame is read.
    /// </summary>
    public float[] m_AnimationGlobalMinMax = new float[4];
    public Dictionary<string, short> m_AttachPointIndex = new Dictionary<string, short>();
    public Dictionary<short, string> m_AttachPointIndex_Inverse = new Dictionary<short, string>();
    public List<Vector2> m_AttachPointOffset = new List<Vector2>();

    private byte m_UseShortMatrixByte;
    private uint m_RealFrameCount;
    private byte m_FPS;

    /// <summary>
    /// Loads from a resource whose target must be a TextAsset; the explicit cast throws if the
    /// target is some other type, and a null target raises the "not found" exception.
    /// </summary>
    public void Load(RData aAnimRData)
    {
        var _textAsset = (TextAsset)aAnimRData.target;
        if (_textAsset == null)
        {
            throw new Exception("AnimInfo not found: " + aAnimRData);
        }

        Load(_textAsset.bytes);
    }

    /// <summary>
    /// Null and empty input are rejected before parsing; ApplyScale must run after LoadIwa because
    /// it walks the frames LoadIwa creates.
    /// </summary>
    public void Load(byte[] aAnimation)
    {
        if (aAnimation == null || aAnimation.Length == 0)
        {
            throw new Exception("Animations data is empty");
        }

        LoadIwa(aAnimation);
        ApplyScale();
    }

    private void LoadIwa(byte[] aBytes)
    {
        using (var _stream = new MemoryStream(aBytes))
        using (var _reader = new EndianBinaryReader(_stream))
        {
            // LoadIwa only ever builds this one curve: stepped (no interpolation), matrix data,
            // used for cell animation, and every key links into it.
            m_AnimCurves = new List<AnimCurve>(1);
            m_AnimCurves.Add(new AnimCurve());
            m_AnimCurves[0].m_Interpolation = Interpolation.INTERPOLATION_NONE;
            m_AnimCurves[0].m_Type = DataType.DATATYPE_MATRIX;
            m_AnimCurves[0].m_Usage = CurveUsage.CELL_ANIMATION;

            if (_reader.ReadUInt32() != IWA_MAGIC)
            {
                throw new Exception("Wrong file format or wrong endian.");
            }

            var _version = _reader.ReadUInt16();
            if (_version < IWA_MIN_VERSION || _version > IWA_MAX_VERSION)
            {
                throw new Exception(string.Format("This implementation can only read iwa version between {0} and {1}, but file is: {2}.", IWA_MIN_VERSION, IWA_MAX_VERSION, _version));
            }

            // Only the byte value 1 selects the compact 16-bit matrix encoding; any other value
            // means six floats per instance.
            m_UseShortMatrixByte = _reader.ReadByte();
            var _useShortMatrix = m_UseShortMatrixByte == 1;
            m_RealFrameCount = _reader.ReadUInt32();
            m_FPS = _reader.ReadByte();

            // Seconds per frame; at 30 FPS this is about 0.0333, so 60 header frames give
            // m_AnimLen = 2 seconds.
            var _frameDuration = 1f / Convert.ToSingle(m_FPS);
            m_AnimLen = m_RealFrameCount * _frameDuration;

            // A file with zero stored frames is rejected, so the curve always has at least one
            // key.
            m_FrameCount = _reader.ReadUInt32();
            if (m_FrameCount == 0)
            {
                throw new Exception("No Frame !");
            }

            m_MatrixAnimationFrameVec = new List<MatrixAnimationFrameArray>(Convert.ToInt32(m_FrameCount));
            m_FramePool = new List<KeyFrame>(m_MatrixAnimationFrameVec.Count);

            // Index of the key built on the previous pass, used to link each new key to its left
            // neighbour.
            var _previousKey = NULL_KEY;

            for (var _frameIdx = 0; _frameIdx < m_FrameCount; ++_frameIdx)
            {
                // Each frame's time is stored as a frame number and turned into seconds below,
                // e.g. frame 15 at 30 FPS gives a key time of 0.5.
                uint _frameTime = _reader.ReadUInt16();

                var _frameArray = new MatrixAnimationFrameArray();
                m_MatrixAnimationFrameVec.Add(_frameArray);
                _frameArray.m_InstanceCount = Convert.ToUInt32(_reader.ReadUInt16());

                for (var _minMaxIdx = 0; _minMaxIdx < 4; ++_minMaxIdx)
                {
                    _frameArray.m_MinMax[_minMaxIdx] = _reader.ReadSingle();
                }

                // Grows the global box with this frame's box: slots 0 and 1 keep the smaller value
                // and slots 2 and 3 keep the larger.
                m_AnimationGlobalMinMax[0] = Math.Min(_frameArray.m_MinMax[0], m_AnimationGlobalMinMax[0]);
                m_AnimationGlobalMinMax[1] = Math.Min(_frameArray.m_MinMax[1], m_AnimationGlobalMinMax[1]);
                m_AnimationGlobalMinMax[2] = Math.Max(_frameArray.m_MinMax[2], m_AnimationGlobalMinMax[2]);
                m_AnimationGlobalMinMax[3] = Math.Max(_frameArray.m_MinMax[3], m_AnimationGlobalMinMax[3]);

                _frameArray.m_Frames = new List<MatrixAnimationFrame>(Convert.ToInt32(_frameArray.m_InstanceCount));

                // The key number equals the frame index; Convert.ToUInt16 throws OverflowException
                // for an index above 65535.
                var _key = Convert.ToUInt16(_frameIdx);
                var _keyFrame = new KeyFrame();
                m_FramePool.Add(_keyFrame);
                _keyFrame.m_Time = _frameTime * _frameDuration;
                _keyFrame.m_CurveIndex = 0;

                for (var _instanceIdx = 0; _instanceIdx < _frameArray.m_InstanceCount; ++_instanceIdx)
                {
                    var _frame = new MatrixAnimationFrame();
                    _frameArray.m_Frames.Add(_frame);

                    // A negative cell value marks an attach point, stored as -cell - 1: -1 maps to
                    // attach point 0 and -3 to attach point 2, while zero and positive values are
                    // kept as cell indices.
                    var _cell = _reader.ReadInt16();
                    _frame.m_CellIdx.m_IsAttachPoint = _cell < 0;
                    _frame.m_CellIdx.m_CellIndex = _frame.m_CellIdx.m_IsAttachPoint ? (short)(-_cell - 1) : _cell;

                    if (_useShortMatrix)
                    {
                        var _shortMat = new short[6];
                        for (var _matIdx = 0; _matIdx < 6; ++_matIdx)
                        {
                            _shortMat[_matIdx] = _reader.ReadInt16();
                        }

                        // The first four values are fixed point with 2048 as one, so 2048 reads as
                        // 1.0, 1024 as 0.5 and -4096 as -2.0.
                        for (var _matIdx = 0; _matIdx < 4; ++_matIdx)
                        {
                            _frame.m_Mat[_matIdx] = _shortMat[_matIdx] / 2048f;
                        }

                        // The last two values (the translation) are kept as whole numbers without
                        // the fixed-point division.
                        _frame.m_Mat[4] = _shortMat[4];
                        _frame.m_Mat[5] = _shortMat[5];
                    }
                    else
                    {
                        for (var _matIdx = 0; _matIdx < 6; ++_matIdx)
                        {
                            _frame.m_Mat[_matIdx] = _reader.ReadSingle();
                        }
                    }

                    // An identity instance keeps white modulation and no added colour; only a flag
                    // other than 1 is followed by seven colour bytes.
                    _frame.m_ColorModulate = Color.white;
                    _frame.m_ColorAdd = Color.clear;

                    m_IsIdentityColor = _reader.ReadByte();
                    if (m_IsIdentityColor != 1)
                    {
                        _frame.m_ColorModulate.r = _reader.ReadByte();
                        _frame.m_ColorModulate.g = _reader.ReadByte();
                        _frame.m_ColorModulate.b = _reader.ReadByte();
                        _frame.m_ColorModulate.a = _reader.ReadByte();
                        // Additive colour bytes are normalised to 0..1 (a byte of 51 gives 0.2),
                        // and its alpha is always forced to 0, unlike the modulation colour, which
                        // keeps raw bytes in a Color32.
                        _frame.m_ColorAdd.r = _reader.ReadByte() / 255f;
                        _frame.m_ColorAdd.g = _reader.ReadByte() / 255f;
                        _frame.m_ColorAdd.b = _reader.ReadByte() / 255f;
                        _frame.m_ColorAdd.a = 0f;
                    }
                }

                _keyFrame.m_Data.m_Index = Convert.ToUInt32(_frameIdx);

                // The first key becomes the curve head, which is where AnimationController starts
                // every walk.
                if (_frameIdx == 0)
                {
                    m_AnimCurves[0].m_KeyFrameHorizontalHead = _key;
                }

                // Links the new key to the one before it in both directions, so the keys form one
                // chain in file order.
                _keyFrame.m_KeyLeft = _previousKey;
                if (_previousKey != NULL_KEY)
                {
                    m_FramePool[_previousKey].m_KeyRight = _key;
                }
                _previousKey = _key;
            }

            // At most 255 attach points, since the count is a single byte.
            var _attachPointCount = _reader.ReadByte();
            m_AttachPointIndex.Clear();
            m_AttachPointIndex_Inverse.Clear();

            for (byte _attachIdx = 0; _attachIdx < _attachPointCount; ++_attachIdx)
            {
                var _nameLength = _reader.ReadUInt16();
                var _name = new string(_reader.ReadChars(_nameLength));
                // Names of 256 characters or more are cut to 255.
                if (_nameLength >= ATTACH_POINT_NAME_LIMIT)
                {
                    _name = _name.Substring(0, ATTACH_POINT_NAME_LIMIT - 1);
                }

                // Dictionary.Add throws ArgumentException on a duplicate name or a duplicate
                // index, which aborts the load.
                var _index = _reader.ReadInt16();
                m_AttachPointIndex.Add(_name, _index);
                m_AttachPointIndex_Inverse.Add(_index, _name);

                // The offset list follows read order, so the attach point read n-th has its offset
                // at position n.
                var _offsetX = _reader.ReadInt16();
                var _offsetY = _reader.ReadInt16();
                m_AttachPointOffset.Add(new Vector2(Convert.ToSingle(_offsetX), Convert.ToSingle(_offsetY)));
            }

            // Version 8 stores a counted list of string and ushort pairs here; they are consumed
            // only to reach the trailing marker.
            if (_version >= 8)
            {
                var _extraCount = _reader.ReadUInt16();
                for (var _extraIdx = 0; _extraIdx < _extraCount; ++_extraIdx)
                {
                    _reader.ReadString();
                    _reader.ReadUInt16();
                }
            }

            if (_reader.ReadUInt32() != IWA_MAGIC)
            {
                m_Logger.LogWarning("Using old iwa format file, could result in animation error !");
            }
        }
    }

    /// <summary>
    /// Drops the references to all loaded data; the attach point lookups dereference the
    /// dictionaries, so they need a loaded instance.
    /// </summary>
    public void Unload()
    {
        m_MatrixAnimationFrameVec = null;
        m_FramePool = null;
        m_AnimationGlobalMinMax = null;
        m_AnimCurves = null;
        m_AttachPointIndex = null;
        m_AttachPointIndex_Inverse = null;
        m_AttachPointOffset = null;
    }

    /// <summary>
    /// Returns -1 when the name is unknown, a value no file entry is expected to use.
    /// </summary>
    public short GetAttachPointIndex(string aAttachName)
    {
        short _index;
        if (m_AttachPointIndex.TryGetValue(aAttachName, out _index))
        {
            return _index;
        }

        return -1;
    }

    /// <summary>
    /// Returns null when no attach point has that index.
    /// </summary>
    public string GetAttachPointName(short aIndex)
    {
        string _name;
        if (m_AttachPointIndex_Inverse.TryGetValue(aIndex, out _name))
        {
            return _name;
        }

        return null;
    }

    /// <summary>
    /// Fills m_ScaledMat for every instance by converting pixel units to world units with a scale
    /// of 1 / pixels-per-unit, e.g. 100 pixels per unit gives 0.01.
    /// </summary>
    private void ApplyScale()
    {
        // A zero or negative configured value is replaced with 0.001, which gives a scale factor
        // of 1000 instead of a division by zero.
        var _pixelPerUnit = MultiSprite.GetConfig().m_PixelPerUnit > 0f ? MultiSprite.GetConfig().m_PixelPerUnit : 0.001f;
        var _unitScale = 1f / _pixelPerUnit;

        // Expands the six stored values into a 3x3 matrix by inserting 0, 0, 1 as the third entry
        // of each triple, with the translation in entries 6 and 7.
        var _frameMat = default(MultiSpriteMat3x3);
        var _scaleMat = MultiSpriteMat3x3.Identity;
        _scaleMat[0] = _unitScale;
        _scaleMat[4] = _unitScale;

        foreach (var _frameArray in m_MatrixAnimationFrameVec)
        {
            foreach (var _frame in _frameArray.m_Frames)
            {
                _frameMat[0] = _frame.m_Mat[0];
                _frameMat[1] = _frame.m_Mat[1];
                _frameMat[2] = 0f;
                _frameMat[3] = _frame.m_Mat[2];
                _frameMat[4] = _frame.m_Mat[3];
                _frameMat[5] = 0f;
                _frameMat[6] = _frame.m_Mat[4];
                _frameMat[7] = _frame.m_Mat[5];
                _frameMat[8] = 1f;

                // The scale matrix is the identity with entries 0 and 4 set to the unit scale,
                // applied on the left of the frame matrix.
                var _scaledMat = MultiSpriteMat3x3.Multiply(_scaleMat, _frameMat);

                // Copies the result back into six values, dropping entries 2, 5 and 8 to reverse
                // the packing above.
                _frame.m_ScaledMat[0] = _scaledMat[0];
                _frame.m_ScaledMat[1] = _scaledMat[1];
                _frame.m_ScaledMat[2] = _scaledMat[3];
                _frame.m_ScaledMat[3] = _scaledMat[4];
                _frame.m_ScaledMat[4] = _scaledMat[6];
                _frame.m_ScaledMat[5] = _scaledMat[7];
            }
        }
    }
}

}
