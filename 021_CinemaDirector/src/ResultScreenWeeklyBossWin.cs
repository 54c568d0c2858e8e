/*
 * Victory screen for the weekly boss fight. Start asks the cloud service for the player's score on
 * the current weekly boss. Only when that reply arrives does GetScoreResult fill in the time left
 * and choose between a new-best panel and an old-best panel. The Next button plays the out
 * animation, then tells the result-screen manager the first step is done and hides the screen,
 * while the back button stays blocked throughout.
 */
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


    public class ResultScreenWeeklyBossWin : UIScreen
    {
        public GameObject m_NewScorePanel;
        public GameObject m_NewScorePanelPrevScoreChild;
        public GameObject m_OldScorePanel;
        public RawImage m_BossImage;
        public TextMeshProUGUI m_BossName;
        public TextMeshProUGUI m_TimeLeftLabel;
        public LegoNexScreenAnimator m_Animator;
        public TextMeshProUGUI m_PreviousTime;
        public TextMeshProUGUI m_PreviousRank;
        public TextMeshProUGUI m_NewTime;
        public TextMeshProUGUI m_NewRank;
        public TextMeshProUGUI m_BestRank;
        public TextMeshProUGUI m_BestTime;
        public TextMeshProUGUI m_CurrentTime;
        private BossProgressionManager m_WeeklyBossManager;


        public override void InitInfos(object a_Infos)
        {
            MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackClicked;
        }

        void Start()
        {
            m_WeeklyBossManager = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager;
            // The boss enum is sent as an int id; the score panels stay as authored until
            // GetScoreResult runs.
            CloudServices.Instance.GetScore(MonoSingleton<LegoIdManager>.Instance.Token, (int) m_WeeklyBossManager.m_CurrentWeeklyBoss, GetScoreResult);
            m_WeeklyBossManager.ShowWeeklyBossImageAndName(m_BossImage, m_BossName);
        }

        void GetScoreResult(EAsyncResult boardResult, ScoreEntry playerScore)
        {
            // On any reply other than success the screen shows no score data at all, not even the
            // time left.
            if (boardResult != EAsyncResult.SUCCESS)
            {
                return;
            }

            DebugNex.Log("ResultScreenWeeklyBossWin Score:" + playerScore.m_Score + " Rank : " +
                         playerScore.m_Rank + " Username : " + playerScore.m_Username);
            m_WeeklyBossManager.ShowGauntletTimeLeft(m_TimeLeftLabel);

            // Was there a previous score?
            bool hasPreviousScore = (m_WeeklyBossManager.PreviousScore != null);

            // Was there a new score?
            bool hasNewScore = !hasPreviousScore
                               || m_WeeklyBossManager.CurrentScore.m_Score <
                               m_WeeklyBossManager.PreviousScore.m_Score; //Lower score is better

            m_NewScorePanel.SetActive(hasNewScore);
            m_OldScorePanel.SetActive(!hasNewScore);

            if (hasNewScore)
            {
                // The previous-score row inside the new panel is shown only when there was an
                // earlier score to compare.
                m_NewScorePanelPrevScoreChild.SetActive(hasPreviousScore);
                // The new row shows the entry returned by the server, not CurrentScore, so its
                // rank comes from the leaderboard reply.
                m_WeeklyBossManager.UpdateScoreEntryDisplay(playerScore, m_NewTime, m_NewRank);

                if (hasPreviousScore)
                {
                    m_WeeklyBossManager.UpdateScoreEntryDisplay(m_WeeklyBossManager.PreviousScore, m_PreviousTime,
                        m_PreviousRank);
                }
            }
            else
            {
                // Without a new best, the old best keeps its time and rank and the time of this
                // run is shown on its own.
                m_WeeklyBossManager.UpdateScoreEntryDisplay(m_WeeklyBossManager.PreviousScore, m_BestTime, m_BestRank);
                m_WeeklyBossManager.UpdateTimeDisplay(m_WeeklyBossManager.CurrentScore.m_Score, m_CurrentTime);
            }
        }

        public void OnBackClicked()
        {
            MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
        }

        protected void OnDestroy()
        {
            MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackClicked;
            base.OnDestroy();
        }


        public void NextButtonClicked()
        {
            m_Animator.PlayAnimOut(AnimOutCompleted);
        }

        void AnimOutCompleted(UIScreen aScreen)
        {
            MonoSingleton<ResultScreenManager>.Instance.OnResultScreenFirstStepDone();

            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        }
    }
