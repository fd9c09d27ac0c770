/*
 * Component for a counted item in a Database-backed tree. Each Entity caches those direct children
 * of its transform that carry an Entity or EntityUpgrade component, passes its Database down
 * through them, and looks them up by name or Id. Counts are read and written through the Database
 * under the Entity's Id. The caches are filled by Awake or SetDatabase, whichever runs first, and
 * the lookups need one of them to have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework.Managers
{
    public class Entity : DbItem
    {
        private Entity[] _Entities;
        private EntityUpgrade[] _Upgrades;

        /// <summary>
        /// Fills each cache only if SetDatabase has not already filled it, so the two entry points
        /// never rebuild an existing cache.
        /// </summary>
        protected virtual void Awake()
        {
            if(_Upgrades == null)
            {
                _Upgrades = FindItems<EntityUpgrade>();
            }
            if(_Entities == null)
            {
                _Entities = FindItems<Entity>();
            }
        }

        /// <summary>
        /// entities counter
        /// </summary>
        public int Count
        {
            // Reports 0 when no Database is set, so reading works before SetDatabase; the setter
            // has no such check and clamps negatives, e.g. Count = -3 stores 0.
            get
            {
                if(Database != null)
                {
                    return Database.GetEntityCount(Id);
                }
                return 0;
            }
            set
            {
                Database.SetEntityCount(Id, Mathf.Max(0, value));
            }
        }

        /// <summary>
        /// create more
        /// </summary>
        /// <param name="count">the number of created items</param>
        public void Add(int count)
        {
            // Unlike the Count setter, count is passed on unclamped, and a Database must already
            // be set.
            Database.AddEntity(Id, count);
        }

        /// <summary>
        /// Recursive: each child Entity runs this same method on its own children, so one call on
        /// the root assigns the Database to the whole subtree of Entities and their upgrades. The
        /// caches are filled here too in case this runs before Awake.
        /// </summary>
        public override void SetDatabase(Database db)
        {
            base.SetDatabase(db);
            if(_Upgrades == null)
            {
                _Upgrades = FindItems<EntityUpgrade>();
            }
            if(_Entities == null)
            {
                _Entities = FindItems<Entity>();
            }
            foreach(var e in _Entities)
            {
                e.SetDatabase(db);
            }
            foreach(var u in _Upgrades)
            {
                u.SetDatabase(db);
            }
        }

        /// <summary>
        /// find childern items
        /// </summary>
        /// <typeparam name="T">item type</typeparam>
        /// <returns></returns>
        private T[] FindItems<T>() where T : DbItem
        {
            // Only direct children are examined, in child order; a child without a T component is
            // skipped, so childCount is just an upper bound for the capacity.
            var list = new List<T>(transform.childCount);
            for(int i = 0; i < transform.childCount; i++)
            {
                var e = transform.GetChild(i).GetComponent<T>();
                if(e != null)
                {
                    list.Add(e);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// returns items by name
        /// </summary>
        /// <param name="upgradeName">items name</param>
        /// <returns></returns>
        public EntityUpgrade GetUpgrade(string upgradeName)
        {
            return Get<EntityUpgrade>(upgradeName, _Upgrades);
        }

        /// <summary>
        /// returns items by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public EntityUpgrade GetUpgrade(int id)
        {
            return Get<EntityUpgrade>(id, _Upgrades);
        }

        /// <summary>
        /// returns items by name
        /// </summary>
        /// <param name="entityName">items name</param>
        /// <returns></returns>
        public Entity GetEntity(string entityName)
        {
            return Get<Entity>(entityName, _Entities);
        }

        /// <summary>
        /// returns items by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Entity GetEntity(int id)
        {
            return Get<Entity>(id, _Entities);
        }

        /// <summary>
        /// returns a child of all categories by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Entity GetEntityInChildren(int id)
        {
            // Checks all direct children first, then descends into each child in order, returning
            // the first match or null; e.g. if Id 7 is both a direct child and a grandchild under
            // the first child, the direct child wins.
            var entity = GetEntity(id);
            if(entity != null) return entity;
            foreach(var e in _Entities)
            {
                entity = e.GetEntityInChildren(id);
                if(entity != null) return entity;
            }
            return null;
        }

        /// <summary>
        /// Uses an ordinal, case-ignoring comparison, so "Sword" and "SWORD" find the same child;
        /// the first match in child order is returned.
        /// </summary>
        private T Get<T>(string name, T[] arr) where T : DbItem
        {
            for(int i = 0; i < arr.Length; i++)
            {
                if(arr[i].name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return arr[i];
            }
            return null;
        }
        /// <summary>
        /// Returns the first child with a matching Id, so with duplicate Ids the later ones are
        /// unreachable; items left at the default -1 match a lookup for -1.
        /// </summary>
        private T Get<T>(int id, T[] arr) where T : DbItem
        {
            for(int i = 0; i < arr.Length; i++)
            {
                if(arr[i].Id == id)
                    return arr[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the cached array itself, not a copy, and it is null until Awake or SetDatabase
        /// has run.
        /// </summary>
        public IEnumerable<EntityUpgrade> GetUpgrades()
        {
            return _Upgrades;
        }

        public IEnumerable<Entity> GetEntities()
        {
            return _Entities;
        }
    }
}
