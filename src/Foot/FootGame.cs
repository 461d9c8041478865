/*
 * Central game object that tracks player level, upgrades and their prices, offline earnings, a
 * free upgrade paid for by a rewarded video, and a free gift with a cooldown. Awake sets the
 * static instance and wires level checks onto every session's finish. Offline earnings are
 * computed at start and on resume, from a timestamp stored on pause, on quit and after each
 * computation.
 */
using Snow.Core;
using Snow.Services;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Snow.Game;
using Analytics = Snow.Services.Analytics;
using Debug = UnityEngine.Debug;
using Slider = UnityEngine.UI.Slider;
using Sound = Gartafen.Services.Sound;
using Object = Snow.Core.Object;
using System.Text;
using System;
using Foot.Virtuals;
using Snow.Utils;

namespace Foot {
    /// <summary>
    /// Runs before default-order scripts, so instance is set before their Awake.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    public class FootGame : global::Snow.Game.Game {
        /// <summary>
        /// This event receives the level held before the increase.
        /// </summary>
        public event Act<int> OnLevelUp = delegate { };

        public static System.Action OnClaimFreeUpgrade;
        public static FootGame instance {
            get;
            private set;
        }
        public FootSession session => Session as FootSession;
        private FootApp _footApp;
        protected override void Awake() {
            base.Awake();
            this.AddComponent(new global::Snow.GameHooks.SessionBanner()).Enable();
            instance = this;

            _footApp = app as FootApp;
            OnSessionReady += session => {
                session.OnFinish += CheckLevelUp;
            };

            global::Snow.Services.Ads.Video.OnReward += OnVideoReward;
        }

        /// <summary>
        /// The pause and quit handlers do nothing until Start has run.
        /// </summary>
        private bool started;
        protected override void Start() {
            base.Start();
            InvalidateOfflineEarnings();
            started = true;
        }

        private void OnApplicationPause(bool pauseStatus) {
            if (!pauseStatus && started) {
                InvalidateOfflineEarnings();
            } else if (started) {
                PlayerPrefs.SetString(Constants.Stats.LastAppSessionTime, Times.current.Ticks.ToString());
            }
        }

        // Going to the background or quitting marks the time, so only the time away is paid as offline earnings.
        private void OnApplicationQuit() {
            if (started) {
                PlayerPrefs.SetString(Constants.Stats.LastAppSessionTime, Times.current.Ticks.ToString());
            }
        }

        /// <summary>
        /// Only the "video_free_upgrade" placement counts. The reward stores the claim time, which
        /// starts the one-hour cooldown, raises the pending upgrade, then picks the next of the
        /// four upgrades at random.
        /// </summary>
        private void OnVideoReward(string placement) {
            if (placement.Equals("video_free_upgrade")) {
                var ticks = Times.current.Ticks;
                app.saveFile.SetValue(LastFreeUpgradeClaimTime, ticks);
                
                _footApp.upgrades.Increase(FreeUpgradeKey);

                string[] upgrades = {
                    "speed", "strength", "bounciness", "offline_earnings"
                };

                app.saveFile.SetValue(NextFreeUpgrade, Rand.Item(upgrades));
            }
        }

        /// <summary>
        /// Earnings accrue at 0.4 per second away, and at least 30 must be pending before they can
        /// be claimed.
        /// </summary>
        public const float OfflineEarningsPerSecond = 0.4f;
        public const int OfflineEarningsThreshold = 30;

        // Get hours since last play time.
        private void InvalidateOfflineEarnings() {
            var sb = new StringBuilder();
            sb.Append("----Offline Earnings----\r\n");
            var start = Times.current.Ticks;

            if (PlayerPrefs.HasKey(Constants.Stats.LastAppSessionTime)) {
                start = Convert.ToInt64(PlayerPrefs.GetString(Constants.Stats.LastAppSessionTime));
            }

            var diff = Times.timeSince(start);
            sb.Append($"Hours since last app resume: {diff.TotalHours}\r\n");
            // Apply Upgrade

            var upgradePercent = GetUpgradePercent("offline_earnings");
            var secondsPassed = (float) diff.TotalSeconds;
            var totalAmountEarned = secondsPassed * OfflineEarningsPerSecond;
            totalAmountEarned *= 1 + upgradePercent * 0.01f;
            var currentOffline = app.currencies.get(Currencies.OfflineEarnings);
            totalAmountEarned += currentOffline;
            sb.Append(
                $"Seconds Passed: {secondsPassed}\r\nTotal Amount Earned: {totalAmountEarned}\r\nUpgrades Multiplier: {upgradePercent}\r\nPending Earnings: {currentOffline}\r\nAbove Threshold: {totalAmountEarned >= OfflineEarningsThreshold}");
            // The total, including earnings already pending, is capped at 2100 and truncated to an
            // int.
            app.currencies.set(Currencies.OfflineEarnings, (int) Mathf.Clamp(totalAmountEarned, 0, 2100));
            
            // Storing now means the same time away is not counted again on the next call.
            PlayerPrefs.SetString(Constants.Stats.LastAppSessionTime, Times.current.Ticks.ToString());
            Log.v(sb.ToString());
        }

        /// <summary>
        /// Below the threshold nothing is paid and the pending amount is kept. Otherwise the amount
        /// is paid, doubled if requested, and the pending amount is reset to 0.
        /// </summary>
        public void ClaimOfflineEarnings(bool doubleCollect) {
            var amount = (int) app.currencies.get(Currencies.OfflineEarnings);
            if (amount >= OfflineEarningsThreshold) {
                if (doubleCollect) {
                    amount *= 2;
                }

                app.currencies.Increase("cash", amount);
                app.currencies.set(Currencies.OfflineEarnings, 0);
                Log.v("ClaimOfflineEarnings: Rewarded {0}", amount);
            } else {
                Log.v("ClaimOfflineEarnings: Threshold not reached");
            }
        }


        /// <summary>
        /// The current level is used as the index of the next requirement. The loop counts each
        /// consecutive entry whose Distance the run reached. Example: level 1, distances
        /// [0,100,250,500] and a run of 300 pass 100 and 250 but stop at 500, so the player gains 2
        /// levels. A level at or beyond the table length gets no further levels.
        /// </summary>
        private void CheckLevelUp(global::Snow.Core.Map sessionInstance) {
            var currentLevel = (int) app.stats.get(Constants.Stats.Level, 1);
            var footLevels = Virtuals.get<FootLevels>()[0];
            Debug.Log(footLevels == null);
            if (footLevels.Levels.Length <= currentLevel) {
                return;
            }
            // The session distance defaults to 1 and is truncated to an int.
            var distanceCompleted = (int) sessionInstance.get(FootSession.Keys.Distance, 1f);
            var addLevel = 0;
            var levelIndex = currentLevel;
            var levelData = footLevels.Levels[levelIndex];
            while (levelData != null && distanceCompleted >= levelData.Distance) {
                addLevel++;

                if (footLevels.Levels.Length > currentLevel + addLevel) {
                    levelData = footLevels.Levels[++levelIndex];
                } else {
                    levelData = null;
                }
            }

            
            if (addLevel > 0) {
                app.stats.Increase(Constants.Stats.Level, addLevel);
                OnLevelUp(currentLevel);
                SendLevelUpEvent(currentLevel+addLevel, currentLevel);
            }
        }

        public int GetLevelPercentIncrease() {
            var level = (int) app.stats.get(Constants.Stats.Level, 1);
            // Gives 5 percent per level above 1, so level 3 gives 10.
            var percentage = (level - 1) * 5;

            return percentage;
        }

        /// <summary>
        /// A milestone event is sent once, by the level-up that passes it.
        /// </summary>
        public void SendLevelUpEvent(int level, int previousLevel) {

            if(level >= 17 && previousLevel < 17)
            {
                Debug.LogError("Reached" + level);
                Analytics.Log("Finished_the_game_(level_18)");
            }
            else if(level >= 9 && previousLevel < 9)
            {
                Debug.LogError("Reached" + level);
                Analytics.Log("Reached_level_10");
            }
            else if (level >= 5 && previousLevel < 5)
            {
                Debug.LogError("Reached" + level);
                Analytics.Log("Reached_level_6");
            }
            else if (level >= 2 && previousLevel < 2)
            {
                Analytics.Log("Reached_Level_3");
                Debug.LogError("Reached" + level);
            }

            Analytics.Log("Level_completed", "Level_completed", level);

        }

        public void Upgrade(string upgrade) {
            if (CanUpgrade(upgrade)) {
                // Takes the price at the current level, then raises the level. If the player can't
                // afford it, nothing happens.
                app.currencies.Decrease("cash", GetUpgradePrice(upgrade));
                _footApp.upgrades.Increase(upgrade);
            }
        }

        public int GetUpgrade(string upgrade) {
            // An upgrade never bought counts as level 1.
            return _footApp.upgrades.get(upgrade, 1);
        }

        private const int BaseUpgradePrice = 200;
        /// <summary>
        /// The price is 200 × 1.2^(level−1), truncated. For example, level 3 costs 200 × 1.44 =
        /// 288.
        /// </summary>
        public int GetUpgradePrice(string upgrade) {
            var currentLevel = GetUpgrade(upgrade);

            float baseAmount = BaseUpgradePrice;
            for (var i = 1; i <= currentLevel - 1; i++) {
                baseAmount *= 1.2f;
            }

            return (int) baseAmount;
        }

        public int GetUpgradePercent(string upgrade) {
            // Gives 10 percent per level, so even the default level 1 gives 10.
            return 10 * GetUpgrade(upgrade);
        }

        public bool CanUpgrade(string upgrade) {
            return app.currencies.MoreThan("cash", GetUpgradePrice(upgrade));
        }

        public bool FreeUpgradeAvailable {
            get {
                if (global::Snow.Services.Ads.Video.Available) {
                    // Available only while a rewarded video can be shown and at least
                    // FreeUpgradeHours have passed since the stored claim time.
                    var lastClaim = app.saveFile.getValue(LastFreeUpgradeClaimTime, 0L);

                    return lastClaim.timeSince().TotalHours >= FreeUpgradeHours;
                }

                return false;
            }
        }

        /// <summary>
        /// The upgrade the next free claim will raise. It defaults to "speed" until a reward picks
        /// another.
        /// </summary>
        public string FreeUpgradeKey => app.saveFile.getValue(NextFreeUpgrade, "speed");

        private const double FreeUpgradeHours = 1;
        private const string LastFreeUpgradeClaimTime = "foot_game-lastFreeUpgradeClaim";
        private const string NextFreeUpgrade = "foot_game-nextFreeUpgrade";

        /// <summary>
        /// Only shows the ad. The reward itself is granted in OnVideoReward.
        /// </summary>
        public void ClaimFreeUpgrade() {
            if (FreeUpgradeAvailable) {
                global::Snow.Services.Ads.Video.Show("video_free_upgrade");
            }
        }

        private const double FreeGiftCDHours = 3f;
        private const string FreeGiftLastClaimTime = "foot_game-lastFreeGiftClaim";

        /// <summary>
        /// The gift reopens 3 hours after the stored claim time.
        /// </summary>
        public bool freeGiftAvailable =>
            app.saveFile.getValue(FreeGiftLastClaimTime, 0L).timeSince().TotalHours >= FreeGiftCDHours;

        public int freeGiftAmount => (int)app.currencies.get(Currencies.FreeGiftAmount, 10);
        
        public TimeSpan sinceFreeGiftSpan => app.saveFile.getValue(FreeGiftLastClaimTime, 0L).timeSince();

        /// <summary>
        /// Grants the current gift amount in diamonds, which defaults to 10. It then stores the
        /// claim time and rolls the next amount from 5, 10, 15 or 20.
        /// </summary>
        public void ClaimFreeGift() {
            if (freeGiftAvailable) {
                var ticks = Times.current.Ticks;
                app.saveFile.SetValue(FreeGiftLastClaimTime, ticks);
                app.currencies.Increase("diamonds", freeGiftAmount);
                Analytics.Log("clicks_on_Gift_button", "clicks_on_Gift_button", app.currencies.get(Currencies.FreeGiftAmount, 10));
                int[] randValues = { 5, 10, 15, 20 };
                app.currencies.set(Currencies.FreeGiftAmount, Rand.Item(randValues));
            }
        }
    }
}
