/*
 * Base component for items backed by a Database: holds a numeric Id and the Database reference set
 * through SetDatabase. It also builds a slash-separated path of names by walking up the transform
 * hierarchy while parents carry a DbItem.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Skill.Framework.Managers
{
    public class DbItem : MonoBehaviour
    {
        /// <summary>
        /// Database auto generated id
        /// </summary>
        public int Id = -1;

        public Database Database
        {
            get;
            private set;
        }

        public virtual void SetDatabase(Database db)
        {
            Database = db;
        }

        /// <summary>
        /// Climbs parents while each has a DbItem component, then appends names root first; e.g.
        /// Shop &gt; Weapons &gt; Sword gives "Shop/Weapons/Sword". The walk stops at the first
        /// parent without a DbItem, even if higher ancestors have one, and a null item gives an
        /// empty string.
        /// </summary>
        public static string GetPath(DbItem item)
        {
            var list = new List<DbItem>();
            var current = item;
            while(current != null)
            {
                list.Add(current);
                if(current.transform.parent != null)
                {
                    current = current.transform.parent.GetComponent<DbItem>();
                }
                else
                {
                    current = null;
                }
            }

            var stringBuilder = new StringBuilder();
            for(int j = list.Count - 1; j >= 0; j--)
            {
                stringBuilder.Append(list[j].name);
                if(j > 0)
                {
                    stringBuilder.Append('/');
                }
            }

            return stringBuilder.ToString();
        }
    }
}
