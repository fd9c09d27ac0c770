/*
 * Checks the framework Database's currency and task bookkeeping. NewDatabase builds the first
 * scene, adds a Database beside it, runs one second and sets 100 coins. Each test then spends
 * against that balance at the 40-coin price, and checks that a purchase it cannot afford changes
 * nothing.
 */
using UnityEngine;
using Skill.Framework.Managers;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The framework's Database: entities bought with currency and timed tasks, on an object beside
    /// the first scene's UniversalTime.
    /// </summary>
    public class DatabaseTests : GameTest
    {
        private static readonly Price Coins40 = new Price() { Count = 40, Currency = CurrencyType.Coin };

        private static Database NewDatabase()
        {
            BuildFirstScene();
            Database db = new GameObject("Database").AddComponent<Database>();
            Run(1);
            // Every test's arithmetic starts from these 100 coins.
            db.SetCurrencyCount(CurrencyType.Coin, 100);
            return db;
        }

        [Fact]
        public void EntitiesAreAddedOnlyWhenPaidAndRemovingRefundsOnlyWhatWasOwned()
        {
            Database db = NewDatabase();

            // Three at 40 each is 120, more than the 100 held, so it is refused: no entity is
            // added and no coins are taken.
            Assert.False(db.AddEntity(7, Coins40, 3));
            Assert.Equal(0, db.GetEntityCount(7));
            // Two cost 80, leaving 20 coins.
            Assert.True(db.AddEntity(7, Coins40, 2));
            Assert.Equal(20u, db.GetCurrencyCount(CurrencyType.Coin));
            // Removing 5 when only 2 are owned still succeeds. The count stops at 0, and only the
            // 2 owned are refunded (80 coins), back to 100.
            Assert.True(db.AddEntity(7, Coins40, -5));

            Assert.Equal(0, db.GetEntityCount(7));
            Assert.Equal(100u, db.GetCurrencyCount(CurrencyType.Coin));
        }

        [Fact]
        public void PrepaidTaskIsListedOnlyWhenPaidTellsItsNextRepeatAndFinishesWhenReducedFully()
        {
            Database db = NewDatabase();
            Run(5);

            // Three prepaid repeats need 120 coins against 100, so the task is refused and nothing
            // is listed under id 7.
            Assert.False(db.CreateTask("Grow", 7, 10, 3, Database.TaskAction.AddEntity, 1, Database.TaskPriceMode.BuyAtBegin, Coins40));
            Assert.Empty(db.GetTasksById(7));
            // Two repeats are paid up front, 80 coins, leaving 20.
            Assert.True(db.CreateTask("Grow", 7, 10, 2, Database.TaskAction.AddEntity, 1, Database.TaskPriceMode.BuyAtBegin, Coins40, null, true));
            Assert.Equal(20u, db.GetCurrencyCount(CurrencyType.Coin));
            Run(2);
            Database.Task task = db.GetTasksById(7)[0];
            // The start is saved in whole seconds, so up to one second more has passed.
            Assert.InRange(task.TimeLeftToNextRepeat, 7f, 8.01f);

            // Reduce plus a further 1.5 s finish the task: two entities of id 7 exist and the task
            // is no longer listed.
            task.Reduce(1);
            Run(1.5f);

            Assert.Equal(2, db.GetEntityCount(7));
            Assert.Empty(db.GetTasksById(7));
        }
    }
}
