/*
 * Checks language choice and the saved account. WithLang swaps the LANG variable and reloads the
 * text so lookups follow it. SaveFile starts a fresh account in a folder inside this build. Load
 * reads the save back through Account's non-public static Load.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DataTests : GameTest
    {
        static void WithLang(string lang, Action action)
        {
            string old = Environment.GetEnvironmentVariable("LANG");
            Environment.SetEnvironmentVariable("LANG", lang);
            // The text is reloaded after LANG changes so lookups use the new language. The finally
            // puts back the old value, where null removes the variable, and reloads again.
            try { I18n.LoadText(); action(); }
            finally { Environment.SetEnvironmentVariable("LANG", old); I18n.LoadText(); }
        }

        /// <summary>Saves in this build's own folder, so runs in other copies cannot touch them.</summary>
        static string SaveFile()
        {
            Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "saves");
            string file = Application.persistentDataPath + "/savegoat.ass";
            File.Delete(file);
            Account.CreateNew();
            return file;
        }

        static void Load() { typeof(Account).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); }

        [Fact]
        public void Text_EnglishOrRussianOnARussianSystem()
        {
            WithLang("ru_RU.UTF-8", () => {
                Do("key Escape");
                Assert.Equal("Выйти из игры?", MenuTests.Dialog.textLabel.text);
                Assert.Equal("Да", MenuTests.Dialog.button1Label.text);
            });
            WithLang("en_US.UTF-8", () => {
                Do("key Escape", "key Escape");
                Assert.Equal("Exit the game?", MenuTests.Dialog.textLabel.text);
            });
        }

        [Fact]
        public void I18n_MissingKeyShowsItself_KeyMissingInRussianFallsBackToEnglish()
        {
            // A key with no text comes back as the key itself. On a Russian system, a key with
            // only an English text gives that English text.
            Assert.Equal("ui.no_such_key", I18n.GetString("ui.no_such_key"));
            WithLang("ru_RU.UTF-8", () => {
                Assert.Equal("weapon_knife", I18n.GetString("ui.weapon.kitchenKnife"));
                Assert.Equal("ui.no_such_key", I18n.GetString("ui.no_such_key"));
            });
        }

        [Fact]
        public void I18n_RussianOverridesOnBelarusianAndUkrainianSystemsOnly()
        {
            // Belarusian and Ukrainian systems get the Russian "Да", while British English and an
            // empty LANG get "Yes".
            foreach (string lang in new[] { "be_BY.UTF-8", "uk_UA.UTF-8", "en_GB.UTF-8", "" })
                WithLang(lang, () => Assert.Equal(lang.StartsWith("be") || lang.StartsWith("uk") ? "Да" : "Yes", I18n.GetString("ui.dialog.yes")));
        }

        [Fact]
        public void Account_ProgressIsSavedAndLoaded_StatsFollowTheLevel()
        {
            SaveFile();
            Account.Level = 9;
            Account.Experience = 7;
            Load();
            Assert.False(Account.IsNewGame);
            Assert.Equal(9, Account.Level);
            Assert.Equal(7, Account.Experience);
            Assert.Equal(new object[] { 15, 1.5f, 1.2f, 1.05f, 1, 1 }, new object[] {
                Account.CritsOnLvl, Account.HPOnLvl, Account.DamageOnLvl, Account.SpeedOnLvl, Account.PackMembersOnLvl, Account.PackMembersGrowOnLvl });
        }

        [Fact]
        public void Account_ExperienceCarriesOverIntoLevels_UpToMaxLevel()
        {
            SaveFile();
            Account.Experience = 10;
            // One level-up from level 1 takes exactly 10. From level 2, 55 points give two levels
            // and leave 5, so those two levels took 50 together.
            Assert.Equal((2, 0), (Account.Level, Account.Experience));
            Account.Experience = 55;
            Assert.Equal((4, 5), (Account.Level, Account.Experience));
            Account.Level = Account.MAX_LEVEL - 1;
            Account.Experience = 10000;
            // From one below the maximum, the last level takes 365 and the rest is kept as
            // experience, since there is no level above MAX_LEVEL.
            Assert.Equal((Account.MAX_LEVEL, 10000 - 365), (Account.Level, Account.Experience));
            Load();
            Assert.Equal((Account.MAX_LEVEL, 10000 - 365), (Account.Level, Account.Experience));
        }

        [Fact]
        public void Account_CorruptSaveIsReplacedByANewOne()
        {
            // The save is overwritten with text that isn't a save. The first Load replaces it with
            // a new account at level 1, and the second Load reads that replacement, so the game is
            // no longer new.
            File.WriteAllText(SaveFile(), "not a save");
            Load();
            Assert.True(Account.IsNewGame);
            Assert.Equal((1, 0), (Account.Level, Account.Experience));
            Load();
            Assert.False(Account.IsNewGame);
        }
    }
}
