/*
 * Plays a tic-tac-toe power. A tornado appears near the battlefield centre and pieces fly from
 * above it to spots around the centre, alternating X and O. When the last X lands, each X becomes
 * a spinning sword and the O pieces disintegrate. UnleashPower prepares the lists, camera, delay
 * and centre, then LaunchTictactoeGame spawns the pieces on a timer through LaunchPiece.
 * SpawnSword hands damage over to TicTacToeSwords. ManagePowerDone stops everything and, on
 * cancel, returns leftover pieces to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using Random = UnityEngine.Random;

public class TicTacToePower : Power
{
    private const  string APP      = "Appear_SFX";
    private const  string LOOP     = "SwordLoop_SFX";
    private const  string FALL     = "PlacePiece_SFX";
    private const float  TORNADO_OFFSET = -7f;
    private const float  TORNADO_END    = 3f;
    private TicTacToeData m_Data;
    private PlayingFX     m_TornadoFX;
    private Vector3       m_PieceSpawnPoint;
    private Vector3       m_BattleCenter;
    private WaitForSeconds m_PlacePieceDelay;
    private CombatCamera m_Cam;
    private AudioObject  m_LoopSFX;
    
    private List<PlayingFX> m_XPieceList;
    private List<PlayingFX> m_OPieceList;

    public override void Cast()
    {
        m_Data = (this.mPowerData).SpecificData as TicTacToeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_XPieceList       = new List<PlayingFX>();
        m_OPieceList       = new List<PlayingFX>();
        m_Cam              = CombatManager.Instance.GetCombatCamera;
        m_PlacePieceDelay  = new WaitForSeconds(m_Data.m_PiecePlaceInterval);
        // Every piece target is offset from this centre, taken once per unleash.
        m_BattleCenter     = GetCenterBattlefield().position;
        StartCoroutine("LaunchTictactoeGame");
    }

    private IEnumerator LaunchTictactoeGame()
    {
        int xPieceNumber      = -1;
        // Vector3.left times -7 places the tornado 7 units toward +X from a random point near the
        // centre, with Y forced to -1.
        m_TornadoFX         = PlayPowerFX(m_Data.m_TornadoFX, FunctionUtil.uSetY(GetRandomPositionAroundCenter() + Vector3.left * TORNADO_OFFSET, -1f), Vector3.zero, GetDuration());
        GameAudioManager.Instance.Play3DSound(APP, m_TornadoFX.transform.position);
        // Pieces start above the tornado at height m_PieceOffset.
        m_PieceSpawnPoint   = new Vector3
        {
            x = m_TornadoFX.transform.position.x
            , y = m_Data.m_PieceOffset
            , z = m_TornadoFX.transform.position.z
        };

        bool isOPiece = false;
        // Trace of five launches: X(-1) lands at centre + right×offset, then O at centre +
        // back×offset, then X(0) at the centre, then O at centre + forward×offset, then X(1) at
        // centre + left×offset, after which xPieceNumber is 2 and the loop ends.
        while ( xPieceNumber < 2)
        {
            yield return m_PlacePieceDelay;
            if (!isOPiece)
            {
                LaunchPiece(xPieceNumber, Vector3.left, isOPiece);
                xPieceNumber++;
            }
            else
            {
                LaunchPiece(1, xPieceNumber > 0? Vector3.forward : Vector3.back, isOPiece);
            }
            isOPiece = !isOPiece;
        }
        // The tornado fades 3 s after the last piece is launched.
        yield return new WaitForSeconds(TORNADO_END);
        if (m_TornadoFX)
        {
            m_TornadoFX.FadeAndAddToPool(1f);
            m_TornadoFX = null;
        }
    }

    private void LaunchPiece(int aPieceNum, Vector3 offsetDirection, bool isOPiece)
    {
        // The offset scales with the piece number. With an offset of 2, piece -1 pushed left lands
        // at centre + (2, 0, 0), and piece 0 lands on the centre.
        Vector3   posToMove = m_BattleCenter + offsetDirection * m_Data.m_PieceOffset * aPieceNum;
        PlayingFX piece     = PlayPowerFX(isOPiece? m_Data.m_OPieceFX: m_Data.m_XPieceFX, m_PieceSpawnPoint, Vector3.zero, GetDuration());
        GameAudioManager.Instance.Play3DSound(FALL, piece.transform.position);
        if (!isOPiece)
        {
            TicTacToeXPiece xPiece = piece.GetComponentInChildren<TicTacToeXPiece>();
            xPiece.Init(m_Data.m_PlacementDuration, m_PieceSpawnPoint, m_Data.m_VerticalAnimationCurve, m_Data.m_HorizontalAnimationCurve);
            xPiece.MoveTo(posToMove);
            m_XPieceList.Add(piece);
            xPiece.OnMoveEnded = delegate(TicTacToeXPiece aPiece)
            { 
                if (m_Cam)
                {
                    // Every X landing shakes the camera; only piece 1, the last X, uses the final
                    // shake.
                    m_Cam.AddCameraShake(aPieceNum == 1 ? m_Data.m_FinalShake : m_Data.m_NormalShake);
                }
                // The last X's landing starts the sword phase for all pieces launched so far.
                if (aPieceNum == 1)
                {
                    m_LoopSFX = GameAudioManager.Instance.Play3DSound(LOOP, m_TornadoFX.transform.position);
                    if (m_LoopSFX)
                    {
                        m_LoopSFX.SetPlayingCompleteCallback(
                            delegate(IAudioObject aAudioObject)
                            {
                                m_LoopSFX = null;
                            });
                    }

                    for (int i = 0; i < m_XPieceList.Count; ++i)
                    {
                        // Each sword spawns where its X piece currently sits, before that piece
                        // fades.
                        SpawnSword(m_XPieceList[i].GetComponentInChildren<TicTacToeXPiece>().transform.position);
                    }

                    for (int i = 0; i < m_XPieceList.Count; ++i)
                    {
                        m_XPieceList[i].FadeAndAddToPool(1.0f);
                    }
                                
                    for (int i = 0; i < m_OPieceList.Count; ++i)
                    {
                        m_OPieceList[i].GetComponentInChildren<TicTacToeOPiece>().StartDesintegrate();
                        m_OPieceList[i].FadeAndAddToPool(1.0f);
                    }
                }
            };
        }
        else
        {
            TicTacToeOPiece oPiece = piece.GetComponentInChildren<TicTacToeOPiece>();
            oPiece.Init(m_Data.m_PlacementDuration, m_PieceSpawnPoint, m_Data.m_VerticalAnimationCurve, m_Data.m_HorizontalAnimationCurve);
            oPiece.MoveTo(posToMove);
            m_OPieceList.Add(piece);
            oPiece.OnMoveEnded = delegate(TicTacToeOPiece aPiece)
            {
                if (m_Cam)
                {
                    m_Cam.AddCameraShake(m_Data.m_NormalShake);
                }
            };
        }
    }

    private void SpawnSword(Vector3 aSpawnPos)
    {
        // The sword effect lives for the spin duration plus the particle fade time.
        PlayingFX sword       = PlayPowerFX(m_Data.m_SwordFX, aSpawnPos, Vector3.zero, m_Data.m_SwordSpinningDuration+m_Data.m_WaitingTimeFadeParticules, m_Data.m_SwordSpinningDuration);
        TicTacToeSwords swords = sword.GetComponentInChildren<TicTacToeSwords>();
        swords.Init(m_Data, mCaster, mPowerData);
        // The coroutine runs on the swords component, so this power's StopAllCoroutines does not
        // stop the spin.
        swords.StartCoroutine(swords.ActivateSwords());
    }

    private Transform GetCenterBattlefield()
    {
        CombatZone zone = EnemySpawnManager.Instance.GetCurrentCombatZone();
        // Falls back to the caster's transform when there is no current combat zone.
        return zone ? zone.m_Center : mCaster.transform;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        if (m_LoopSFX)
        {
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
        }

        if (m_Cam)
        {
            m_Cam.StopCamShake();
        }

        if (m_TornadoFX)
        {
            // Added to the pool immediately, without the 1 s fade used at the normal tornado end.
            m_TornadoFX.AddToPool();
            m_TornadoFX = null;
        }

        // After a normal run the pieces were already faded by the last X callback. On cancel,
        // pieces still active return to the pool at once.
        if (a_IsPowerCanceled)
        {
            if (m_XPieceList != null)
            {
                for (int i = 0; i < m_XPieceList.Count; ++i)
                {
                    if (m_XPieceList[i].isActiveAndEnabled)
                    {
                        m_XPieceList[i].AddToPool();
                    }
                }
                m_XPieceList.Clear();
                m_XPieceList = null;
            }

            if (m_OPieceList != null)
            {
                for (int i = 0; i < m_OPieceList.Count; ++i)
                {
                    if (m_OPieceList[i].isActiveAndEnabled)
                    {
                        m_OPieceList[i].AddToPool();
                    }
                }
                m_OPieceList.Clear();
                m_OPieceList = null;
            }
        }
    }
}
