// Stand-in for the maker's SDK: analytics, billing and phone players. Analytics and what each phone
// is told are printed; billing prints the request and always answers unpaid (only a test's own
// AnswerPay(p, true) pays). Phone players join and leave through the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace Fensanex.ThirdSDKOrientedMiddleware
{
    public class TSOM
    {
        private readonly Dictionary<string, string> m_metaData = new Dictionary<string, string>();

        public static TSOM Instance { get; } = new TSOM();

        /// <summary>
        /// Set by the game's TSOMCallback; gets every pay answer.
        /// </summary>
        public Action<PayParams, bool> payResultCallback { get; set; }

        public void Analyze(string eventName, object parameters)
        {
            Console.WriteLine("[analytics] " + eventName + " " + parameters);
        }

        public string GetMetaData(string key)
        {
            return m_metaData.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// For the host, as a store build would set it; null removes the key.
        /// </summary>
        public void SetMetaData(string key, string value)
        {
            m_metaData.Remove(key);
            if (value != null)
            {
                m_metaData[key] = value;
            }
        }

        public void Pay(PayParams p)
        {
            Console.WriteLine("[pay] request " + p.productId + " \"" + p.productName + "\" " + p.price.ToString(CultureInfo.InvariantCulture));
            AnswerPay(p, false);
        }

        public void AnswerPay(PayParams p, bool paid)
        {
            Console.WriteLine("[pay] " + p.productId + (paid ? " paid" : " unpaid"));
            payResultCallback?.Invoke(p, paid);
        }
    }

    public class PayParams
    {
        public string productId;
        public string productName;
        public float price;
        public int quantity;
    }

    public class Params<T>
    {
        public T value;

        public Params(T value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public class AnalyzeParams<T> : Params<T>
    {
        public AnalyzeParams(T value)
            : base(value)
        {
        }
    }

    public class AnalyzeParams<T1, T2>
    {
        public T1 value1;
        public T2 value2;

        public AnalyzeParams(T1 value1, T2 value2)
        {
            this.value1 = value1;
            this.value2 = value2;
        }

        public override string ToString()
        {
            return value1 + " " + value2;
        }
    }

    /// <summary>
    /// The phone players' service: instance stays null unless the host makes one.
    /// </summary>
    public class FensanexController : MonoBehaviour
    {
        public static FensanexController instance;
        public static List<AuthProfile> playerProfiles = new List<AuthProfile>();
        public static List<int> currentGamePlayerIndexs = new List<int>();

        public bool isOpening;
        public UnityEvent<AuthProfile> onPlayerJoin = new UnityEvent<AuthProfile>();
        public UnityEvent<AuthProfile> onPlayerRejoin = new UnityEvent<AuthProfile>();
        public UnityEvent<int> onPlayerLeave = new UnityEvent<int>();

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Index -1 is every phone.
        /// </summary>
        public void UpdateRTVPlayer(int index, Params<string> p)
        {
            Console.WriteLine("[phone] player " + index + " shows " + p);
        }

        public void ResetRTVPlayer()
        {
            Console.WriteLine("[phone] reset");
        }

        /// <summary>
        /// For the host: a phone joins, in the menu (isOpening) or back into a round.
        /// </summary>
        public void Join(AuthProfile profile)
        {
            playerProfiles.RemoveAll(x => x.index == profile.index);
            playerProfiles.Add(profile);
            (isOpening ? onPlayerJoin : onPlayerRejoin).Invoke(profile);
        }

        /// <summary>
        /// For the host: a phone leaves.
        /// </summary>
        public void Leave(int index)
        {
            playerProfiles.RemoveAll(x => x.index == index);
            onPlayerLeave.Invoke(index);
        }

        public class AuthProfile
        {
            public int index;
            public string username;
            public string avatarUrl;
        }
    }
}
