/*
 * Checks the cloud account and cloud save against a local game server. BuildScene builds the menu
 * scene, and Run lets InitializeGame request a user id and load before each test drives SaveGame,
 * CloudInterface or the main menu. RestartScene replays the start-up against the same server and
 * data folder, which covers changes that only show on the next start. The server's State exposes
 * accounts, stored saves, freed ids and verification codes, and CloudProfile decrypts a stored
 * save with the game's SaveSecretKey. Stopping the server or changing GameSettings covers the
 * failure paths.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework.IO;
using Skill.Framework.UI;
using Skill.Plugins;
using Server;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Issue 10: the cloud account and cloud save against the server stand-in (InitializeGame as
    /// the game's CloudInterface, SaveGame's cloud save, the quit that waits for it, the e-mail
    /// binding, the release of an old id).
    /// </summary>
    public class CloudTests : ServerTest
    {
        [Fact]
        public void CloudSavePostsTheEncryptedProfileAndShowsSuccess()
        {
            BuildScene();
            // One second is enough for the account request and the load, after which the server
            // holds exactly this device's account.
            Run(1);
            Assert.True(InitializeGame.GameLoaded);
            Assert.Equal(Profile.UserId, Assert.Single(Server.State.Accounts).Id);
            CloudSaveNotification note = BuildNotification();
            bool? saved = null;

            Profile.Coins = 42;
            // The callback receives the result of the upload that the following Save triggers.
            SaveGame.MyInstance.EnableCloudSave(success => saved = success);
            SaveGame.MyInstance.Save();
            Run(0.1f);

            Assert.True(saved);
            Assert.True(note.gameObject.activeSelf);
            Assert.Equal(Skill.Framework.Localization.GetText("CSSucceed"), note.Text.text);
            // The server keeps the profile as sent, so decrypting it shows the coins set just
            // before the save.
            Assert.Equal(42, CloudProfile(Profile.UserId).Coins);
        }

        [Fact]
        public void CloudSaveShowsFailureWhenTheServerRefusesOrIsAway()
        {
            BuildScene();
            Run(1);
            CloudSaveNotification note = BuildNotification();
            bool? saved = null;

            // A wrong MD5 secret makes the server refuse, so the account keeps no save at all.
            GameSettings.Instance.MD5 = "not the server's secret";
            SaveGame.MyInstance.EnableCloudSave(success => saved = success);
            SaveGame.MyInstance.Save();
            Run(0.1f);
            Assert.False(saved);
            Assert.Equal(Skill.Framework.Localization.GetText("CSFailed"), note.Text.text);
            Assert.Null(Server.State.Accounts[0].Save);

            // The secret is restored and the server is stopped, so this failure comes from an
            // unreachable server.
            GameSettings.Instance.MD5 = Server.Secrets.Md5;
            StopServer();
            saved = null;
            // The popup is hidden first, so activeSelf afterwards shows it was opened again by the
            // failure.
            note.gameObject.SetActive(false);
            SaveGame.MyInstance.EnableCloudSave(success => saved = success);
            SaveGame.MyInstance.Save();
            Run(0.1f);
            Assert.False(saved);
            Assert.True(note.gameObject.activeSelf);
            Assert.Equal(Skill.Framework.Localization.GetText("CSFailed"), note.Text.text);
        }

        [Fact]
        public void QuitWaitsForTheCloudSaveThenQuits()
        {
            BuildScene();
            Run(1);
            Profile.Coins = 7;

            // Quitting uploads the profile first: after 0.5 s the overlay is up and the save has
            // arrived, but Quit hasn't been called. It is called some time before 3 s have passed.
            GameMainMenu.Instance.QuitGame();
            Run(0.5f);
            Assert.True(GameMainMenu.Instance.QuitOverlay.activeSelf);
            Assert.False(EngineLoop.QuitCalled);
            Assert.Equal(7, CloudProfile(Profile.UserId).Coins);

            Run(2.5f);
            Assert.True(EngineLoop.QuitCalled);
        }

        [Fact]
        public void CloudProfileReplacesTheLocalOneOnlyWhenPlayedOver30SecondsMore()
        {
            File.Delete(Path.Combine(DataFolder, "gifts.txt"));
            BuildScene();
            Run(1);
            // The cloud copy holds 100 s of play time and 500 coins.
            Profile.TotalPlayTime = 100;
            Profile.Coins = 500;
            SaveGame.MyInstance.EnableCloudSave(null);
            SaveGame.MyInstance.Save();
            Run(0.1f);

            // The local save has 50 s, which is 50 s less than the cloud copy; that is over 30 s,
            // so the cloud profile replaces it and the coins read 500.
            SaveLocally(50, 7);
            RestartScene();
            Run(1);
            Assert.Equal(500, Profile.Coins);

            // At 90 s the cloud copy is only 10 s ahead, so the local 7 coins stay.
            SaveLocally(90, 7);
            RestartScene();
            Run(1);
            Assert.Equal(7, Profile.Coins);
            Assert.True(InitializeGame.GameLoaded);
        }

        [Fact]
        public void AccountAnswerOfABadFormatGivesNoIdAndTheMenuStillContinues()
        {
            // The answer has three fields, which the account parser rejects as a bad format.
            File.WriteAllText(Path.Combine(DataFolder, "lists", "bad.txt"), "success|1001|more");
            BuildScene();
            GameSettings.Instance.RequestUserIdUrl = Server.Url(Routes.Lists + "bad.txt");
            // 3.5 s covers the request and the menu's wait before it offers to continue without an
            // id.
            Run(3.5f);

            Assert.True(string.IsNullOrEmpty(Profile.UserId));
            Assert.False(InitializeGame.GameLoaded);
            Assert.Equal(0, Requests(Routes.LoadGame));
            Assert.True(GameMainMenu.Instance.StartPage.GetComponent<InitGameContinue>().Button.activeSelf);
        }

        [Fact]
        public void VerifiedEmailIsBoundToTheAccountAndAnotherDeviceTakesThatAccount()
        {
            const string email = "player@mail.example";
            BuildScene();
            Run(1);
            string firstId = Profile.UserId;
            bool? sent = null, verified = null;
            CloudInterface.Instance.SendVerificationResult += success => sent = success;
            CloudInterface.Instance.VerifyCodeResult += success => verified = success;

            CloudInterface.Instance.SendVerification(email);
            Run(0.1f);
            Assert.True(sent);
            // A wrong code fails, and no e-mail is bound.
            CloudInterface.Instance.VerifyCode(email, "00000");
            Run(0.1f);
            Assert.False(verified);
            Assert.True(string.IsNullOrEmpty(Profile.GoogleId));

            CloudInterface.Instance.SendVerification(email);
            Run(0.1f);
            // The server's latest code for the e-mail is the right one, so the same account simply
            // gets the e-mail.
            CloudInterface.Instance.VerifyCode(email, Server.State.LastCode(email));
            Run(0.1f);
            Assert.True(verified);
            Assert.Equal(email, Profile.GoogleId);
            Assert.Equal(firstId, Profile.UserId);

            // Another device (its own data folder) gets its own id, then the e-mail's account.
            EngineLoop.DataPath = Path.Combine(DataFolder, "..", "second-device");
            RestartScene();
            Run(1);
            string secondId = Profile.UserId;
            Assert.NotEqual(firstId, secondId);
            CloudInterface.Instance.SendVerification(email);
            Run(0.1f);
            CloudInterface.Instance.VerifyCode(email, Server.State.LastCode(email));
            Run(0.2f);

            // Verifying the same e-mail moves this device to the first account, and the server
            // frees the id it had been given.
            Assert.Equal(firstId, Profile.UserId);
            Assert.Equal(email, Profile.GoogleId);
            Assert.Contains(secondId, Server.State.FreedIds);
        }

        [Fact]
        public void DeviceIdVerifierFreesThePendingIdOnceTheServerAnswers()
        {
            BuildScene();
            Run(1);
            string id = Profile.UserId;
            // These prefs mark an id as waiting to be released on the server.
            PrefsData.VerifyDevId = true;
            PrefsData.VerifyUserId = id;
            PrefsData.Save();

            RestartScene();
            StopServer();
            // With the server down, the flag stays set so the release is tried again on a later
            // start.
            Run(1);
            Assert.True(PrefsData.VerifyDevId);

            Server.Start();
            RestartScene();
            Run(1);
            Assert.False(PrefsData.VerifyDevId);
            Assert.Contains(id, Server.State.FreedIds);
            // Once the server answers, the flag is cleared and the account with that id is gone.
            Assert.Null(Server.State.Accounts.Find(a => a.Id == id));
        }

        [Fact]
        public void CloudSaveButtonHidesOnceAnEmailIsBound()
        {
            BuildScene();
            Run(0.1f);
            GameObject button = new GameObject("CloudSaveButton");
            button.SetActive(false);
            button.AddComponent<CloudSaveButton>();

            // With no e-mail bound, enabling the button leaves it shown.
            button.SetActive(true);
            Assert.True(button.activeSelf);
            button.SetActive(false);
            Profile.GoogleId = "player@mail.example";
            // With an e-mail bound, enabling the button makes it hide itself.
            button.SetActive(true);
            Assert.False(button.activeSelf);
        }

        /// <summary>
        /// The popup of the main menu's canvas, inactive until a cloud save answers
        /// </summary>
        private static CloudSaveNotification BuildNotification()
        {
            GameObject go = new GameObject("CloudSaveNotification");
            go.SetActive(false);
            CloudSaveNotification note = go.AddComponent<CloudSaveNotification>();
            note.Popup = go.AddComponent<InOutTransform>();
            note.Back = go.AddComponent<Image>();
            note.Text = new GameObject("Text").AddComponent<Text>();
            note.Text.transform.SetParent(go.transform);
            // Activating the popup once runs its components' Awake, and it is then hidden until a
            // save answer shows it.
            go.SetActive(true);
            go.SetActive(false);
            return note;
        }

        /// <summary>
        /// The profile the server holds for the user, decrypted with the game's save key
        /// </summary>
        private Profile CloudProfile(string userId)
        {
            string content = Server.State.Accounts.Find(a => a.Id == userId).Save, xml;
            // A stored save with no '<' shows the XML was encrypted before upload.
            Assert.DoesNotContain("<", content);
            Assert.True(SecurePlayerPrefs.TryDecrypt(content, GameSettings.Instance.SaveSecretKey, out xml));
            Profile profile = new Profile();
            SaveUtil.LoadFromXmlContent(profile, xml);
            return profile;
        }

        /// <summary>
        /// The local profile changed and saved on this device only
        /// </summary>
        private static void SaveLocally(float playTime, int coins)
        {
            // Cloud save is turned off, so this Save writes only the local copy.
            SaveGame.MyInstance.DisableCloudSave();
            Profile.TotalPlayTime = playTime;
            Profile.Coins = coins;
            SaveGame.MyInstance.Save();
        }
    }
}
