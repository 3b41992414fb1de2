/*
 * Redeems a promotion code that the player types on the native keyboard. Redeem stores the result
 * callback in m_callback and opens the keyboard. The typed text is upper-cased and checked against
 * a local PlayerPrefs flag; if it is not set, the RedeemApi coroutine posts the code and the game
 * sku to the promotion server. ApiResponse maps the JSON reply onto one callback call whose
 * boolean flags give the outcome, and it sets the local flag only after a successful redemption. A
 * debug menu can run the same flow with HandleOGPromotionDel, which turns each outcome into an
 * alert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class OGPromotion : BasePlugin, IOGPromotion
{
	/// <summary>
	/// Replaced on every Redeem call, so a reply that is still pending is delivered to whichever
	/// callback was stored last.
	/// </summary>
	private OGPromotionDel m_callback;

	public OGPromotion()
	{
	}

	public override void Init()
	{
	}

	public void Redeem(OGPromotionDel onRedeemComplete)
	{
		// When either switch is off, the method returns before the callback is stored or the
		// keyboard opens, so the caller is never called back.
		if (!OGKey.EnableAllTech || !OGKey.EnableOGPromotion)
		{
			Debug.Log("[OGPromotion] Redeem :: EnableAllTech or EnableOGPromotion false");
			return;
		}
		this.m_callback = onRedeemComplete;
		string predefine = string.Empty;
		// In the editor the keyboard opens with a fixed code already entered; on devices it opens
		// empty.
		if (Application.isEditor)
		{
			predefine = "XRH7UZZH";
		}
		TechMgr.NativeHelper.OpenKeyboard(predefine, new OnKeyboardDoneEvent(this.HandleOnKeyboardDoneEvent), TouchScreenKeyboardType.Default, true, false, false, false, string.Empty);
	}

	private void HandleOnKeyboardDoneEvent(string text)
	{
		// A non-zero PlayerPrefs entry under the upper-cased code means this device already
		// redeemed it, so the server is skipped and the third argument (isUsed) is true. A code
		// never seen reads as 0 and falls through to the request.
		if (Convert.ToBoolean(PlayerPrefs.GetInt(text.ToUpper())))
		{
			if (this.m_callback != null)
			{
				this.m_callback(text, false, true, false, false, false, 0, false, string.Empty, 1, "coin");
			}
		}
		else
		{
			// Stopping by name before starting means a second submission cancels the earlier
			// request, so only one reply reaches ApiResponse.
			base.StopCoroutine("RedeemApi");
			base.StartCoroutine("RedeemApi", text.ToUpper());
		}
	}

	private IEnumerator RedeemApi(string code)
	{
		WWWForm form = new WWWForm();
		form.AddField("sku", OGKey.Sku);
		form.AddField("code", code);
		// The form's own headers are copied first so that the content type of the form body is
		// kept when the api_key header is added.
		Dictionary<string, string> headers = new Dictionary<string, string>(form.headers);
		headers.Add("api_key", OGKey.OGServerApiKey);
		using (WWW www = new WWW(OGKey.OGServerApiPath + "/promotion/redeem", form.data, headers))
		{
			yield return www;
			// A transport or HTTP error reports a failure with every flag false, which the debug
			// handler shows as an invalid code.
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("[OGPromotion] :: RedeemApi - www.error = " + www.error);
				if (this.m_callback != null)
				{
					this.m_callback(code, false, false, false, false, false, 0, false, string.Empty, 1, "coin");
				}
				yield break;
			}
			this.ApiResponse(code, www.text);
		}
	}

	private void ApiResponse(string promotion_code, string httpRes)
	{
		if (base.LogEnabled)
		{
			Debug.Log(httpRes);
		}
		// A body that does not parse to a JSON object is reported the same way as a network error.
		Dictionary<string, object> dictionary = Json.Deserialize(httpRes) as Dictionary<string, object>;
		if (dictionary == null)
		{
			Debug.LogError("[OGPromotion] :: VerifyPromotion - Json Deserialize Fail");
			if (this.m_callback != null)
			{
				this.m_callback(promotion_code, false, false, false, false, false, 0, false, string.Empty, 1, "coin");
			}
			return;
		}
		bool isSuccess = false;
		try
		{
			// Each field read in this method falls back to its default when the key is missing,
			// the value is null or it cannot be parsed, so a partial reply still produces exactly
			// one callback.
			isSuccess = Convert.ToBoolean(dictionary["isSuceess"]);
		}
		catch (KeyNotFoundException ex)
		{
			Debug.LogWarning(ex.ToString());
		}
		catch (NullReferenceException ex)
		{
			Debug.LogWarning(ex.ToString());
		}
		catch (FormatException ex)
		{
			Debug.LogWarning(ex.ToString());
		}
		// Failure reasons are checked in a fixed priority: different sku, disabled code, limit
		// exceeded, expired, and then a generic failure. For example, a reply with isDifferentSku
		// and isExceed both true reports only the sku flag.
		if (!isSuccess)
		{
			bool isDifferentSku = false;
			try
			{
				isDifferentSku = Convert.ToBoolean(dictionary["isDifferentSku"]);
			}
			catch (KeyNotFoundException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			catch (NullReferenceException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			catch (FormatException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			if (isDifferentSku)
			{
				if (this.m_callback != null)
				{
					this.m_callback(promotion_code, false, false, true, false, false, 0, false, string.Empty, 1, "coin");
				}
			}
			else
			{
				bool isDisableCode = false;
				try
				{
					isDisableCode = Convert.ToBoolean(dictionary["isDisableCode"]);
				}
				catch (KeyNotFoundException ex)
				{
					Debug.LogWarning(ex.ToString());
				}
				catch (NullReferenceException ex)
				{
					Debug.LogWarning(ex.ToString());
				}
				catch (FormatException ex)
				{
					Debug.LogWarning(ex.ToString());
				}
				if (isDisableCode)
				{
					if (this.m_callback != null)
					{
						this.m_callback(promotion_code, false, false, false, true, false, 0, false, string.Empty, 1, "coin");
					}
				}
				else
				{
					bool isExceed = false;
					try
					{
						isExceed = Convert.ToBoolean(dictionary["isExceed"]);
					}
					catch (KeyNotFoundException ex)
					{
						Debug.LogWarning(ex.ToString());
					}
					catch (NullReferenceException ex)
					{
						Debug.LogWarning(ex.ToString());
					}
					catch (FormatException ex)
					{
						Debug.LogWarning(ex.ToString());
					}
					if (isExceed)
					{
						int codeRedemptionQuantity = 0;
						try
						{
							// With isExceed true and a code_redemption_quantity of 100, the
							// callback receives 100, and the debug alert reads "limit of 100". A
							// missing quantity passes 0.
							codeRedemptionQuantity = Convert.ToInt32(dictionary["code_redemption_quantity"]);
						}
						catch (KeyNotFoundException ex)
						{
							Debug.LogWarning(ex.ToString());
						}
						catch (NullReferenceException ex)
						{
							Debug.LogWarning(ex.ToString());
						}
						catch (FormatException ex)
						{
							Debug.LogWarning(ex.ToString());
						}
						if (this.m_callback != null)
						{
							this.m_callback(promotion_code, false, false, false, false, true, codeRedemptionQuantity, false, string.Empty, 1, "coin");
						}
					}
					else
					{
						bool flag6 = false;
						try
						{
							flag6 = Convert.ToBoolean(dictionary["isExpired"]);
						}
						catch (KeyNotFoundException ex16)
						{
							Debug.LogWarning(ex16.ToString());
						}
						catch (NullReferenceException ex17)
						{
							Debug.LogWarning(ex17.ToString());
						}
						catch (FormatException ex18)
						{
							Debug.LogWarning(ex18.ToString());
						}
						if (flag6)
						{
							string text = string.Empty;
							try
							{
								text = Convert.ToString(dictionary["promotion_expiry_date"]);
							}
							catch (KeyNotFoundException ex19)
							{
								Debug.LogWarning(ex19.ToString());
							}
							catch (NullReferenceException ex20)
							{
								Debug.LogWarning(ex20.ToString());
							}
							catch (FormatException ex21)
							{
								Debug.LogWarning(ex21.ToString());
							}
							if (this.m_callback != null)
							{
								this.m_callback(promotion_code, false, false, false, false, false, 0, true, text, 1, "coin");
							}
						}
						else if (this.m_callback != null)
						{
							this.m_callback(promotion_code, false, false, false, false, false, 0, false, string.Empty, 1, "coin");
						}
					}
				}
			}
		}
		else
		{
			// The defaults of 1 and "coin" apply when the server leaves out the reward fields.
			int rewardQuantity = 1;
			try
			{
				rewardQuantity = Convert.ToInt32(dictionary["reward_quantity"]);
			}
			catch (KeyNotFoundException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			catch (NullReferenceException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			catch (FormatException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			string rewardCurrency = "coin";
			try
			{
				rewardCurrency = Convert.ToString(dictionary["reward_currency"]);
			}
			catch (KeyNotFoundException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			catch (NullReferenceException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			catch (FormatException ex)
			{
				Debug.LogWarning(ex.ToString());
			}
			if (this.m_callback != null)
			{
				this.m_callback(promotion_code, true, false, false, false, false, 0, false, string.Empty, rewardQuantity, rewardCurrency);
			}
			// The key is the code as upper-cased in HandleOnKeyboardDoneEvent, so the local check
			// there matches it on a later attempt. The flag is written only on success and after
			// the callback has run.
			PlayerPrefs.SetInt(promotion_code, 1);
		}
	}

	public override void _RegisterBackdoor()
	{
		if (!OGKey.EnableAllTech || !OGKey.EnableOGPromotion)
		{
			return;
		}
		TechMgr.Backdoor.AddTitle("[ OGPromotion ]");
		if (!OGKey.EnableAllTech || !OGKey.EnableOGPromotion)
		{
			TechMgr.Backdoor.AddButton(string.Empty, delegate()
			{
				TechMgr.Backdoor.SetStatus("EnableAllTech or EnableOGPromotion false");
			});
		}
		else
		{
			// The toggle flips m_logEnabled, and the status line shows the new value.
			TechMgr.Backdoor.AddButton("Enable/Disable Logs", delegate()
			{
				this.m_logEnabled = !this.m_logEnabled;
				TechMgr.Backdoor.SetStatus("Promotion Log Enabled = " + this.m_logEnabled);
			});
			TechMgr.Backdoor.AddSpacing();
			// Runs the full redeem flow with HandleOGPromotionDel as the callback, so every
			// outcome appears as a native alert.
			TechMgr.Backdoor.AddButton("Promotion Code", delegate()
			{
				this.Redeem(new OGPromotionDel(this.HandleOGPromotionDel));
			});
			TechMgr.Backdoor.AddSpacing();
		}
	}

	/// <summary>
	/// The parameter order matches the callback calls in ApiResponse: code, success, used,
	/// different sku, disabled, exceeded, limit, expired, expiry date, reward amount and reward
	/// currency.
	/// </summary>
	private void HandleOGPromotionDel(string promotion_code, bool isSuceess, bool isUsed = false, bool isDifferentSku = false, bool isDisableCode = false, bool isExceed = false, int code_redemption_quantity = 0, bool isExpired = false, string promotion_expiry_date = "", int reward_quantity = 1, string reward_currency = "coin")
	{
		if (!isSuceess)
		{
			// The alert order here is exceeded, expired, used, then invalid, so the different-sku
			// and disabled-code results both show the invalid-code alert.
			if (isExceed)
			{
				TechMgr.NativeHelper.ShowAlert("Code is no longer redeemable", "Sorry, this code has exceeded it's redeemable limit of " + code_redemption_quantity + ".\nStay tune to our Facebook Page for new promotion codes!", "OK", null);
			}
			else if (isExpired)
			{
				TechMgr.NativeHelper.ShowAlert("Code is no longer redeemable", "Sorry, this code has expired.\nExpiry Date: " + promotion_expiry_date + ".\nStay tune to our Facebook Page for new promotion codes!", "OK", null);
			}
			else if (isUsed)
			{
				TechMgr.NativeHelper.ShowAlert("Code already redeemed", "Sorry, this code is already redeemed.\nStay tune to our Facebook Page for new promotion codes!", "OK", null);
			}
			else
			{
				TechMgr.NativeHelper.ShowAlert("Code is Invalid", "Sorry, the code you entered is invalid. Please check again.\nStay tune to our Facebook Page for new promotion codes!", "OK", null);
			}
		}
		else if (string.Equals(reward_currency, "Coin", StringComparison.OrdinalIgnoreCase))
		{
			TechMgr.NativeHelper.ShowAlert("Code Redemption Successful", "Your promotion code is redeemed successfully\nWe have added " + reward_quantity + " coins for you! Enjoy and share this game!", "OK", null);
		}
		else
		{
			TechMgr.NativeHelper.ShowAlert("Code Redemption Successful", "Your promotion code is redeemed successfully. We have added " + reward_quantity + " " + reward_currency + " for you! Enjoy and share this game!", "OK", null);
		}
	}
}
