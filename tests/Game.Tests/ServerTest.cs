using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Server;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests of the server-driven services (issues 10 and 11): each test has its own
    /// server stand-in on 127.0.0.1, with a temporary copy of the sample data (a test may change
    /// it) and a temporary storage folder, and builds the first scene pointed at it.
    /// </summary>
    public abstract class ServerTest : GameTest
    {
        private readonly string _Folder;

        protected GameServer Server { get; private set; }
        /// <summary>
        /// The server's data folder (lists, media, gifts, secrets)
        /// </summary>
        protected string DataFolder { get { return Server.DataFolder; } }

        protected ServerTest()
        {
            _Folder = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
            string data = Path.Combine(_Folder, "data");
            foreach (string file in Directory.GetFiles(GameServer.DefaultDataFolder, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(GameServer.DefaultDataFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Server = new GameServer(data, Path.Combine(_Folder, "storage"));
            Server.Start();
        }

        public override void Dispose()
        {
            Server.Stop();
            base.Dispose();
            try
            {
                Directory.Delete(_Folder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The first scene, pointed at this test's server
        /// </summary>
        protected void BuildScene()
        {
            Program.BuildFirstScene(Server);
        }

        /// <summary>
        /// A new start of the game with the same data folder, pointed at the server
        /// </summary>
        protected void RestartScene()
        {
            Restart();
            BuildScene();
        }

        /// <summary>
        /// The server goes away (its port closes); Server.Start brings it back at the same address
        /// </summary>
        protected void StopServer()
        {
            Server.Stop();
        }

        /// <summary>
        /// Requests the server handled on that path
        /// </summary>
        protected int Requests(string path)
        {
            return Server.Requests.Count(r => r.Path == path);
        }

        protected static Profile Profile { get { return SaveGame.MyInstance.Profile; } }
    }
}
