// Stand-in for the maker's SDK: analytics, billing and phone players. Analytics and phone updates
// are printed; billing prints the request and always answers unpaid (only a direct
// AnswerPay(p, true) call pays). Phone players join and leave through the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace Fensanex.ThirdSDKOrientedMiddleware
{
    public class TSOM
    {
        private static readonly TSOM m_Instance = new TSOM();
        private readonly Dictionary<string, string> m_MetaData = new Dictionary<string, string>();

        private TSOM()
        {
        }

        public static TSOM Instance
        {
            get { return m_Instance; }
        }

        // Set by the game's TSOMCallback.InitCallback(); called with every pay answer.
        public Action<PayParams, bool> payResultCallback { get; set; }

        public void Analyze(string eventName, object parameters)
        {
            string values = parameters == null ? string.Empty : parameters.ToString();
            Console.WriteLine(values.Length == 0 ? "[analytics] " + eventName : "[analytics] " + eventName + " " + values);
        }

        public string GetMetaData(string key)
        {
            return m_MetaData.TryGetValue(key, out string value) ? value : null;
        }

        // Host: set a metadata value, as a store build would; null removes the key.
        public void SetMetaData(string key, string value)
        {
            if (value == null)
            {
                m_MetaData.Remove(key);
            }
            else
            {
                m_MetaData[key] = value;
            }
        }

        public void Pay(PayParams p)
        {
            Console.WriteLine("[pay] request " + p);
            AnswerPay(p, false);
        }

        public void AnswerPay(PayParams p, bool paid)
        {
            Console.WriteLine("[pay] " + (p == null ? string.Empty : p.productId) + " " + (paid ? "paid" : "unpaid"));
            if (payResultCallback != null)
            {
                payResultCallback(p, paid);
            }
        }
    }

    public class PayParams
    {
        public string productId { get; set; }

        public string productName { get; set; }

        public float price { get; set; }

        public int quantity { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\" {2} x{3}", productId, productName, price, quantity);
        }
    }

    public class Params<T>
    {
        private readonly T m_Value;

        public Params(T value)
        {
            m_Value = value;
        }

        public T value
        {
            get { return m_Value; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", m_Value);
        }
    }

    public class AnalyzeParams<T>
    {
        private readonly T m_Value;

        public AnalyzeParams(T value)
        {
            m_Value = value;
        }

        public T value
        {
            get { return m_Value; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", m_Value);
        }
    }

    public class AnalyzeParams<T1, T2>
    {
        private readonly T1 m_Value1;
        private readonly T2 m_Value2;

        public AnalyzeParams(T1 value1, T2 value2)
        {
            m_Value1 = value1;
            m_Value2 = value2;
        }

        public T1 value1
        {
            get { return m_Value1; }
        }

        public T2 value2
        {
            get { return m_Value2; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", m_Value1, m_Value2);
        }
    }

    // The phone players' service; instance stays null unless the host adds one to a GameObject.
    public class FensanexController : MonoBehaviour
    {
        private static readonly List<AuthProfile> m_PlayerProfiles = new List<AuthProfile>();
        private static readonly List<int> m_CurrentGamePlayerIndexs = new List<int>();
        private readonly UnityEvent<AuthProfile> m_OnPlayerJoin = new UnityEvent<AuthProfile>();
        private readonly UnityEvent<AuthProfile> m_OnPlayerRejoin = new UnityEvent<AuthProfile>();
        private readonly UnityEvent<int> m_OnPlayerLeave = new UnityEvent<int>();

        public static FensanexController instance { get; private set; }

        public static List<AuthProfile> playerProfiles
        {
            get { return m_PlayerProfiles; }
        }

        public static List<int> currentGamePlayerIndexs
        {
            get { return m_CurrentGamePlayerIndexs; }
        }

        public bool isOpening { get; set; }

        public UnityEvent<AuthProfile> onPlayerJoin
        {
            get { return m_OnPlayerJoin; }
        }

        public UnityEvent<AuthProfile> onPlayerRejoin
        {
            get { return m_OnPlayerRejoin; }
        }

        public UnityEvent<int> onPlayerLeave
        {
            get { return m_OnPlayerLeave; }
        }

        private void Awake()
        {
            instance = this;
        }

        // Index -1 means every phone.
        public void UpdateRTVPlayer(int index, Params<string> p)
        {
            Console.WriteLine("[phone] player " + index + " shows " + p);
        }

        public void ResetRTVPlayer()
        {
            Console.WriteLine("[phone] reset");
        }

        // Host: a phone joins; its profile is added (or replaces the one with its index).
        public void Join(AuthProfile profile)
        {
            int at = m_PlayerProfiles.FindIndex(x => x.index == profile.index);
            if (at >= 0)
            {
                m_PlayerProfiles[at] = profile;
            }
            else
            {
                m_PlayerProfiles.Add(profile);
            }
            if (isOpening)
            {
                m_OnPlayerJoin.Invoke(profile);
            }
            else
            {
                m_OnPlayerRejoin.Invoke(profile);
            }
        }

        // Host: the phone with this index leaves.
        public void Leave(int index)
        {
            if (m_PlayerProfiles.RemoveAll(x => x.index == index) > 0)
            {
                m_OnPlayerLeave.Invoke(index);
            }
        }

        public class AuthProfile
        {
            public int index { get; set; }

            public string username { get; set; }

            public string avatarUrl { get; set; }
        }
    }
}
