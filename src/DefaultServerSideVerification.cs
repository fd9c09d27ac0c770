/*
 * Verifies an in-app purchase in two HTTP steps, which the base class drives through tryIndex. In
 * step 0, TryVerify returns a form that trades the stored refresh token for an access token at
 * BazaarAddress1, and ProcessJson keeps that token in _AccessToken. In later steps, TryVerify
 * builds a validation URL that carries _AccessToken, and ProcessJson checks the purchase record
 * that comes back. Step 0 must succeed before any later step, because the later URL is built from
 * the token it stores.
 */
using UnityEngine;
using System.Collections.Generic;
using Skill.Framework;
using Skill.Plugins;

public class DefaultServerSideVerification : ServerSideVerification
{   
    /// <summary>
    /// Set only by a successful step 0 reply. A later step run without it puts an empty
    /// access_token into the URL, because string.Format writes null as empty text.
    /// </summary>
    private string _AccessToken;

    public string BazaarAddress1 = "https://pardakht.cafebazaar.ir/devapi/v2/auth/token/";
	public string BazaarAddress2 = "https://pardakht.cafebazaar.ir/devapi/v2/api/validate/{0}/inapp/{1}/purchases/{2}/?access_token={3}";

	public string MyketAddress = "http://developer.myket.ir/api/applications/{0}/purchases/products/{1}/tokens/{2}";

	public string IranAppsAddress1 = "http://api.iranapps.ir/v2/auth/token";
    public string IranAppsAddress2 = "http://api.iranapps.ir/v2/applications/{0}/purchases/products/{1}/tokens/{2}?access_token={3}";

    /// <summary>
    /// Returns Continue only when step 0 yields a non-empty access_token. In later steps, a reply
    /// with no kind is Failed and a developerPayload other than the purchase's Payload is Invalid.
    /// Only purchaseState 0 with a matching payload is Valid.
    /// </summary>
    protected override ProcessResult ProcessJson(int tryIndex, PurchaseItems.Purchase purchase, string jsonText)
    {   
        if(tryIndex == 0)
        {
            RefreshTokenResult result = JsonUtility.FromJson<RefreshTokenResult>(jsonText);
            if(result != null)
            {
                if(!string.IsNullOrEmpty(result.access_token))
                {
                    _AccessToken = result.access_token;
                    return ProcessResult.Continue;
                }
            }
            return ProcessResult.Failed;
        }
        else
        {
            ValidateResult result = JsonUtility.FromJson<ValidateResult>(jsonText);
            if(result != null)
            {
                if(string.IsNullOrEmpty(result.kind))
                {
                    return ProcessResult.Failed;
                }
                else
                {                   
                    if(purchase.Payload == result.developerPayload)
                    {   
                        if(result.purchaseState == 0)
                        {
                            return ProcessResult.Valid;
                        }

                        return ProcessResult.Invalid;
                    }
                    else
                    {
                        return ProcessResult.Invalid;
                    }
                }
            }
            else
            {
                return ProcessResult.Failed;
            }
        }        
    }

    protected override WWWForm TryVerify(int tryIndex, PurchaseItems.Purchase purchase, out string url, out Dictionary<string, string> headers)
    {
        headers = null;
        if(tryIndex == 0)
        {   
            url = BazaarAddress1;

            WWWForm result = new WWWForm();
            result.AddField("grant_type", "refresh_token");
            result.AddField("client_id", GameSettings.Instance.BZClientId);
            result.AddField("client_secret", GameSettings.Instance.BZClientSecret);
            result.AddField("refresh_token", GameSettings.Instance.BZRefreshToken);

            return result;
        }
        else
        {
            // Placeholders are filled in order: app identifier, product id, purchase token, access
            // token. No form is returned for this step.
            url = string.Format(BazaarAddress2, Application.identifier, purchase.ProductId, purchase.PurchaseToken, _AccessToken);
            return null;
        }    	
    }

    private class RefreshTokenResult
    {
        public string access_token;
        public string token_type;
        public int expires_in;
        public string scope;

        public RefreshTokenResult()
        {
            access_token = null;
            token_type = null;
            expires_in = -1;
            scope = null; 
        }
    }

    /// <summary>
    /// The constructor starts purchaseState at -1, a value ProcessJson does not accept as Valid.
    /// </summary>
    private class ValidateResult
    {
        public int consumptionState;
        public int purchaseState;
        public string kind;
        public string developerPayload;
        public string purchaseTime;

        public ValidateResult()
        {
            consumptionState = -1;
            purchaseState = -1;
            kind = null;
            developerPayload = null;
            purchaseTime = null;
        }
    }     
}
