// Stand-in for the carrier billing SDK (MySDK) used for purchases in China, which can't be had here. It answers
// unpaid: each purchase reports a failed result to the object and method it names, by SendMessage on the next
// frame, as the SDK does, unless a test has called AcceptNextPayment.
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace MySDK
{
	public class MySDKBillingResult
	{
		public const int BILLING_RESULT_SUCCESS = 1;
		public const int BILLING_RESULT_FAILED = 2;

		public int ResultCode;
		public string BillingIndex;

		public MySDKBillingResult(string json)
		{
			Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object> ?? new Dictionary<string, object>();
			object code;
			ResultCode = data.TryGetValue("ResultCode", out code) && code is long ? (int)(long)code : BILLING_RESULT_FAILED;
			object index;
			BillingIndex = data.TryGetValue("BillingIndex", out index) ? index as string : null;
		}
	}
}

namespace MySDKCaller
{
	public class Billing
	{
		public static readonly Billing Instance = new Billing();

		bool m_AcceptNextPayment;

		// The phone's carrier; none here unless a test names one.
		public string Operator = string.Empty;

		public bool Initialized { get; private set; }

		public void InitializeApp() { Initialized = true; }

		public string GetOperator() { return Operator; }

		// For a test: the next purchase is paid.
		public void AcceptNextPayment() { m_AcceptNextPayment = true; }

		public void DoBilling(string billingIndex, string objectName, string callbackMethod)
		{
			int code = m_AcceptNextPayment ? MySDK.MySDKBillingResult.BILLING_RESULT_SUCCESS : MySDK.MySDKBillingResult.BILLING_RESULT_FAILED;
			m_AcceptNextPayment = false;
			string result = Json.Serialize(new Dictionary<string, object> { { "ResultCode", code }, { "BillingIndex", billingIndex } });
			Reply reply = new GameObject("MySDK Reply").AddComponent<Reply>();
			reply.StartCoroutine(reply.SendLater(objectName, callbackMethod, result));
		}

		// Hands the result to the game's object on the next frame.
		class Reply : MonoBehaviour
		{
			public IEnumerator SendLater(string objectName, string method, string result)
			{
				yield return null;
				GameObject target = GameObject.Find(objectName);
				if (target != null)
					target.SendMessage(method, result);
				Destroy(gameObject);
			}
		}
	}
}
