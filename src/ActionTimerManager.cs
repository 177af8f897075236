using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Named countdown timers, ticked every frame. Creating a timer under a pending name restarts it.
/// </summary>
public class ActionTimerManager : Singleton<ActionTimerManager>
{
    public class Token
    {
        public Action<string> onFinish;
        public Action<float> onTick;
        public float endTime;
    }

    private Dictionary<string, Token> m_tokens = new Dictionary<string, Token>();

    /// <summary>
    /// Pending timers by name.
    /// </summary>
    public Dictionary<string, Token> tokens
    {
        get
        {
            return m_tokens;
        }
    }

    /// <summary>
    /// onTick gets the remaining seconds every frame; onFinish gets the name once, at expiry.
    /// </summary>
    public static void Create(Action<string> onFinish, Action<float> onTick, float duration, string name)
    {
        instance.tokens[name] = new Token
        {
            onFinish = onFinish,
            onTick = onTick,
            endTime = Time.time + duration
        };
    }

    public static void Cancel(string name)
    {
        // Remove does nothing when no timer of that name is pending.
        instance.tokens.Remove(name);
    }

    private void Update()
    {
        // A callback may create or cancel timers, so the loop runs over a copy and skips any timer
        // cancelled or replaced meanwhile.
        foreach (var pair in m_tokens.ToList())
        {
            Token token;
            if (!m_tokens.TryGetValue(pair.Key, out token) || token != pair.Value)
            {
                continue;
            }

            float remaining = Mathf.Max(token.endTime - Time.time, 0f);
            token.onTick(remaining);
            if (remaining <= 0f)
            {
                // Dropped before onFinish, so onFinish may create a timer under the same name.
                m_tokens.Remove(pair.Key);
                token.onFinish(pair.Key);
            }
        }
    }
}
