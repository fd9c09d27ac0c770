/*
 * Posts the user id, the device id and a lowercase MD5 of the user id joined with a GameSettings
 * value to a server, and retries on each launch until that succeeds. A flag in PrefsData decides
 * at Start whether to post, and Verify sets that flag and the id before posting at once. Only a
 * reply starting with "success" clears the flag; errors and "failed" replies are logged and leave
 * it set.
 */
using UnityEngine;
using System.Collections;
using Skill.Framework;

public class DeviceIdVerifier : MonoBehaviour
{
	public static DeviceIdVerifier Instance { get; private set; }
	
	void Awake ()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	void Start ()
	{
		if (PrefsData.VerifyDevId)
		{
			VerifyUserId();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public void Verify(string userId)
	{
		PrefsData.VerifyDevId = true;
		PrefsData.VerifyUserId = userId;
		
		// Coroutines cannot start on an inactive object, so the object is enabled first.
		gameObject.SetActive(true);
		VerifyUserId();
	}
	
	void VerifyUserId()
	{
		// A call made while a request is in flight is dropped, not queued.
		if (_IsBusy)
			return;
		
		StartCoroutine(FreeUserIdCoroutine(PrefsData.VerifyUserId));
	}
	
	bool _IsBusy;
	IEnumerator FreeUserIdCoroutine(string userId)
	{
		_IsBusy = true;
		
		WWWForm form = new WWWForm();
		
		form.AddField("userid", userId);
		form.AddField("devid", SystemInfo.deviceUniqueIdentifier);
		
		string s = string.Format("{0}{1}", userId, GameSettings.Instance.MD5);
		string hash = Utility.GenerateMD5(s).ToLower();
		
		form.AddField("hash", hash);

        using (WWW www = new WWW(GameSettings.Instance.FreeUserIdUrl, form))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
                Debug.Log(www.error);
            else if (!string.IsNullOrEmpty(www.text))
            {
                if (www.text.StartsWith("success"))
                {
                    PrefsData.VerifyDevId = false;
                }
                else if (www.text.StartsWith("failed")) 
                {
                    Debug.Log(www.text);
                }
            }
        }
		
		_IsBusy = false;
	}
}
