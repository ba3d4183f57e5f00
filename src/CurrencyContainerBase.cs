/*
 * Shows a currency amount read from the user's settings under the key each subclass names. On
 * enable, or every frame when that flag is set, the label jumps straight to the stored amount.
 * Otherwise IncrementCoinCount starts a two-second animation that moves the label from its current
 * value towards a raised target.
 */
using UnityEngine;

/// <summary>
/// Currency display. Handles count-up animations when
/// currency is added.
/// </summary>
public abstract class CurrencyContainerBase : MonoBehaviour
{
    [Header("-UI Connections-")]
    public UILabel m_coins;

    [Header("-Misc-")]
    public bool m_updateValuesEveryFrame;

    protected abstract string m_CurrencyName { get; }

    private const float CoinIncrementTime = 2.0f;

    private int _currentCoins;
    private int _startCoins;
    private int _coinsTarget;
    private float _timeRemain;

    public abstract void AddCoinsCallback();

    public void OnEnable()
    {
        UpdateValues();
    }

    public void Update()
    {
        if (m_updateValuesEveryFrame)
        {
            UpdateValues();
        }
        else
        {
            if (_timeRemain > 0f)
            {
                _timeRemain -= Time.deltaTime;

                // Example: going from 100 to 200 with 0.5 seconds elapsed gives a fraction of 0.25
                // and shows 125.
                _currentCoins = (int)Mathf.Lerp(_startCoins, _coinsTarget, (CoinIncrementTime - _timeRemain) / CoinIncrementTime);

                m_coins.text = _currentCoins.ToString();

                if (_timeRemain <= 0f)
                {
                    _currentCoins = _coinsTarget;
                    _timeRemain = 0f;
                }
            }
        }
    }

    private void UpdateValues()
    {
        int lCurrency;
        User.Instance.GetSetting(m_CurrencyName, out lCurrency);

        _currentCoins = lCurrency;
        _coinsTarget = lCurrency;

        m_coins.text = lCurrency.ToString();
    }

    public void IncrementCoinCount(int i)
    {
        _timeRemain = CoinIncrementTime;
        // Targets stack, and the animation restarts from the value shown now. The stored setting
        // is not changed, so the next UpdateValues shows the stored amount.
        _coinsTarget += i;
        _startCoins = _currentCoins;
    }
}
