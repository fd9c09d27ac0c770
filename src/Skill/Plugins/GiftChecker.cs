/*
 * Asks a server once per game start whether the active profile has a gift, and exposes the parsed
 * answer. Awake keeps a single persistent instance. Start launches the request only when both the
 * user id and GameSettings.Instance.GiftCheckUrl are non-empty. The coroutine posts the user id
 * with a salted MD5 hash, and on a reply of the form "success|id|v1|v2…" it stores id in GiftId
 * and the values in Gifts, which GiftCoins reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Skill.Framework.IO;
using Skill.Framework;

namespace Skill.Plugins
{
    public class GiftChecker : MonoBehaviour
    {
        public static GiftChecker Instance { get; private set; }

        public int[] Gifts { get; private set; }

        public int GiftId { get; private set; }

        /// <summary>
        /// Coins of the gift (its first value), 0 when there is none or the profile already got this gift id.
        /// </summary>
        public int GiftCoins { get { return Gifts != null && Gifts.Length > 0 && GiftId != SaveGame.MyInstance.Profile.LastServerGiftId ? Gifts[0] : 0; } }

        protected virtual void Awake()
        {
            // A second copy destroys its own GameObject and returns, so the first instance and its
            // results survive scene loads.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            GiftId = 0;
            Gifts = null;

            DontDestroyOnLoad(gameObject);
        }

        protected virtual void OnDestroy()
        {
            // Only the registered instance clears Instance, so destroying a duplicate leaves the
            // original reachable.
            if(Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            string userId = SaveGame.Instance.ActiveProfile.UserId;
            if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(GameSettings.Instance.GiftCheckUrl))
            {
                StartCoroutine(CheckGiftCoroutine(userId));
            }
        }

        private IEnumerator CheckGiftCoroutine(string userId)
        {
            WWWForm form = new WWWForm();
            form.AddField("userid", SaveGame.Instance.ActiveProfile.UserId);

            // The hash is the MD5 helper's output, lowercased, for userId directly followed by
            // GameSettings.Instance.MD5 with no separator.
            string saltedUserId = string.Format("{0}{1}", userId, GameSettings.Instance.MD5);
            string hash = Utility.GenerateMD5(saltedUserId).ToLower();                        
            form.AddField("hash", hash);

            using (WWW www = new WWW(GameSettings.Instance.GiftCheckUrl, form))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                }
                else
                {
                    if (!string.IsNullOrEmpty(www.text))
                    {
                        if (www.text.StartsWith("success"))
                        {
                            // For example, "success|7|100|5" splits to ["success","7","100","5"],
                            // giving GiftId 7 and Gifts [100, 5]. Empty fields are dropped, so
                            // "success||7|100" also yields GiftId 7 and Gifts [100].
                            string[] result = www.text.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
                            if (result.Length > 2)
                            {
                                int giftId;
                                if (int.TryParse(result[1], out giftId))
                                {
                                    // Gifts gets the result count minus two slots, and any value
                                    // that fails to parse becomes 0 rather than shortening the
                                    // array.
                                    GiftId = giftId;
                                    Gifts = new int[result.Length - 2];

                                    for (int i = 2; i < result.Length; i++)
                                    {
                                        int gift;
                                        if (int.TryParse(result[i], out gift))
                                        {
                                            Gifts[i - 2] = gift;
                                        }
                                        else
                                        {
                                            Gifts[i - 2] = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    // An id that does not parse clears Gifts but leaves GiftId at
                                    // its previous value.
                                    Gifts = null;
                                }
                            }
                            else
                            {
                                Debug.Log("invalid gift result format : " + www.text);
                            }
                        }
                        else
                        {
                            Debug.Log(www.text);
                        }
                    }
                }
            }
        }
    }
}
