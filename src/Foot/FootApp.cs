/*
 * Extends App with an upgrades store and first-launch defaults, and turns store purchases into
 * rewards. Awake builds the upgrades storage on saveFile after base.Awake. When
 * has("is_first_launch") is true, it sets the level to 1, unlocks and equips the first character,
 * ball and shoe, and sets four upgrades to 1. HandleProduct matches product ids ignoring case and
 * reports whether it recognized one.
 */
using Snow.Core;
using Snow.Services;
using System;
using UnityEngine;
using static Foot.Constants.Stats;

namespace Foot
{
    public class FootApp : App, IProductsHandler
    {
        /// <summary>
        /// Upgrade levels keyed by name, kept under "upgrades" in saveFile; it is created in Awake,
        /// so it is null before that runs.
        /// </summary>
        public Storage<int> upgrades { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            upgrades = new Storage<int>(saveFile, "upgrades");

            if (this.has("is_first_launch"))
            {
                OnFirstLaunch();
            }
        }

        private void OnFirstLaunch()
        {
            Log.v("FootApp: FootBoy First Launch!");

            // initial level
            stats.set(Level, 1);

            SetInitialSlots();
            SetInitialUpgrades();
        }

        protected override void StartApp()
        {
            Log.v("FootApp: FootBoy Successfuly Loaded!");
        }

        private void SetInitialSlots()
        {
            var characterId = "character_1";
            unlocks.Unlock(characterId);
            slots.set(Constants.Slots.Character, characterId);

            var ballId = "ball_1";
            unlocks.Unlock(ballId);
            slots.set(Constants.Slots.Ball, ballId);

            var shoeId = "shoe_1";
            unlocks.Unlock(shoeId);
            slots.set(Constants.Slots.Shoes, shoeId);
        }

        private void SetInitialUpgrades()
        {
            upgrades.set("speed", 1);
            upgrades.set("strength", 1);
            upgrades.set("bounciness", 1);
            upgrades.set("offline_earnings", 1);
        }

        /// <summary>
        /// Returns true for the four known ids after crediting 80, 500 or 1200 diamonds or setting
        /// the no_ads toggle; any other id returns false and changes nothing.
        /// </summary>
        public bool HandleProduct(string productId)
        {
            if (productId.Equals("footballboy.small_diamonds_bundle", StringComparison.OrdinalIgnoreCase))
            {
                currencies.Increase("diamonds", 80);
                return true;
            }

            if (productId.Equals("footballboy.medium_diamonds_bundle", StringComparison.OrdinalIgnoreCase))
            {
                currencies.Increase("diamonds", 500);
                return true;
            }

            if (productId.Equals("footballboy.large_diamonds_bundle", StringComparison.OrdinalIgnoreCase))
            {
                currencies.Increase("diamonds", 1200);
                return true;
            }

            if (productId.Equals("footballboy.noads", StringComparison.OrdinalIgnoreCase))
            {
                toggles.set("no_ads", true);
                return true;
            }

            return false;
        }
    }
}
