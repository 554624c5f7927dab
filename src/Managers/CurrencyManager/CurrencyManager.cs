/*
 * Converts an amount in a given currency by multiplying it by a rate taken from serialized
 * settings. The rates are copied into a dictionary once in the constructor, so later edits to the
 * settings object are not seen. Currencies without a rate give 0 for any amount. The installer
 * beside it supplies the Settings asset only to CurrencyManager and creates the manager eagerly.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Game.Managers.CurrencyManager
{
    public class CurrencyManager
    {
        /// <summary>
        /// When a currency is listed twice, the last pair in the settings wins, because the indexer
        /// overwrites earlier entries.
        /// </summary>
        private readonly Dictionary<CurrencyType, float> _index = new Dictionary<CurrencyType, float>();
        private readonly Settings                       _settings;

        public CurrencyManager(Settings settings)
        {
            _settings = settings;
            // A null CurrencyPairs array makes this foreach throw NullReferenceException.
            foreach (var currencyPair in _settings.CurrencyPairs) _index[currencyPair.Currency] = currencyPair.Rate;
        }

        public float GetValue(CurrencyType currencyType, float count)
        {
            // Example: a rate of 0.5 and a count of 10 give 5. An unlisted currency returns 0,
            // which looks the same as a configured rate of 0.
            if (_index.TryGetValue(currencyType, out var result)) return result * count;
            return 0;
        }

        /// <summary>
        /// Unity serializes enum fields as their integer value, so inserting or reordering members
        /// would shift the currencies stored in existing settings; new members belong at the end.
        /// </summary>
        public enum CurrencyType
        {
            USD,
            CAD,
            CUP,
            EUR,
            AED,
            AFN,
            ALL,
            AMD,
            ARS,
            AUD,
            AZN,
            BAM,
            BDT,
            BGN,
            BHD,
            BIF,
            BND,
            BOB,
            BRL,
            BWP,
            BYR,
            BZD,
            CDF,
            CHF,
            CLP,
            CNY,
            COP,
            CRC,
            CVE,
            CZK,
            DJF,
            DKK,
            DOP,
            DZD,
            EEK,
            EGP,
            ERN,
            ETB,
            GBP,
            GEL,
            GHS,
            GNF,
            GTQ,
            HKD,
            HNL,
            HRK,
            HUF,
            IDR,
            ILS,
            INR,
            IQD,
            IRR,
            ISK,
            JMD,
            JOD,
            JPY,
            KES,
            KHR,
            KMF,
            KRW,
            KWD,
            KZT,
            LBP,
            LKR,
            LTL,
            LVL,
            LYD,
            MAD,
            MDL,
            MGA,
            MKD,
            MMK,
            MWK,
            MOP,
            MUR,
            MXN,
            MYR,
            MZN,
            NAD,
            NGN,
            NIO,
            NOK,
            NPR,
            NZD,
            OMR,
            PAB,
            PEN,
            PHP,
            PKR,
            PLN,
            PYG,
            QAR,
            RON,
            RSD,
            RUB,
            RWF,
            SAR,
            SDG,
            SEK,
            SGD,
            SOS,
            SYP,
            THB,
            TND,
            TOP,
            TRY,
            TTD,
            TWD,
            TZS,
            UAH,
            UGX,
            UYU,
            UZS,
            VEF,
            VND,
            XAF,
            XOF,
            YER,
            ZAR,
            ZMK,
            GIP,
            SVC,
            XPF,
            SSP,
            LSL,
            MRU,
            WST,
            KGS,
            SRD,
            SBD,
            LAK,
            TJS,
            AOA,
            MVR,
            BSD,
            SZL,
            VES,
            GYD,
            ANG,
            VUV,
            BYN,
            TMT,
            XCD,
            AWG,
            ZMW,
            GMD,
            MRO,
            STN,
            SLL,
            SCR,
            BBD,
            FJD,
            PGK,
            LRD,
            HTG,
            MNT,
        }

        [System.Serializable]
        public class CurrencyPair
        {
            public CurrencyType Currency;
            public float        Rate;
        }

        [System.Serializable]
        public class Settings
        {
            public CurrencyPair[] CurrencyPairs;
        }
    }

    [CreateAssetMenu(fileName = "CurrencyManagerInstaller", menuName = "Installers/CurrencyManagerInstaller")]
    public class CurrencyManagerInstaller : ScriptableObjectInstaller<CurrencyManagerInstaller>
    {
        /// <summary>
        /// Filled in the inspector on the installer asset.
        /// </summary>
        public CurrencyManager.Settings Settings;

        public override void InstallBindings()
        {
            // Scoped so this Settings instance is injected only into CurrencyManager.
            Container.BindInstance(Settings).WhenInjectedInto<CurrencyManager>();
            // CurrencyManager implements no interfaces, so this binds only the class itself;
            // NonLazy builds it at container start.
            Container.BindInterfacesAndSelfTo<CurrencyManager>().AsSingle().NonLazy();
        }
    }
}
