/*
 * Fetches a remote settings document once at startup and answers lookups for the more-games link,
 * ad banner switches, a game banner, a text banner and featured video creators. The installer
 * binds the manager as a non-lazy singleton, so Initialize starts the download coroutine as soon
 * as the container is built. Until the response arrives, or if it fails, the parsed node stays
 * null and every getter returns its default. Lookups are keyed by Region or by the current
 * localization id, with "common" as the shared fallback section.
 */
using System.Collections;
using System.Linq;
using Game.Managers.AsyncManager;
using Game.Systems.LocalizationSystem;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using System;
using Game.Helpers;

namespace Game.Managers.CustomServerSettingsManager
{
    [CreateAssetMenu(fileName = "CustomServerSettingsInstaller", menuName = "Installers/CustomServerSettingsInstaller")]
    public class CustomServerSettingsInstaller : ScriptableObjectInstaller<CustomServerSettingsInstaller>
    {
        public override void InstallBindings()
        {
            // NonLazy together with the IInitializable binding from BindInterfacesAndSelfTo makes
            // Zenject create the manager and call Initialize without anyone resolving it.
            Container.BindInterfacesAndSelfTo<CustomServerSettingsManager>().AsSingle().NonLazy();
        }
    }

    public class TextBannerData
    {
        public string Text;
        public string Url;
    }

    public class GameBannerData
    {
        public string ThumbnailUrl;
        public string Url;
    }

    public class CustomServerSettingsManager : IInitializable
    {
        private readonly  AsyncManager.AsyncManager             _asyncManager;
        private readonly  Game.Systems.LocalizationSystem.LocalizationSystem _localizationSystem;
        /// <summary>
        /// Holds the "data" object of the response; null means nothing has loaded yet, which is
        /// what IsInitialized reports.
        /// </summary>
        private           JSONNode                              _jsonNode;

        /// <summary>
        /// Used as the key under "more-games" and "ads"; Initialize replaces the starting value
        /// with "common".
        /// </summary>
        public string Region = "default";

        public CustomServerSettingsManager(AsyncManager.AsyncManager             asyncManager,
                                           Game.Systems.LocalizationSystem.LocalizationSystem localizationSystem)
        {
            _asyncManager      = asyncManager;
            _localizationSystem = localizationSystem;
        }

        public void Initialize()
        {
            // Unity runs the coroutine up to its first yield right away, so the request is already
            // sent when Region is set, and the reply only lands in a later frame.
            _asyncManager.StartCoroutine(FetchData());
            Region = "common";
        }

        private IEnumerator FetchData()
        {
            // The scheme is chosen from SslDetector.IsSecureConnection(); both branches request
            // the same path.
            using (var dataRequest =
                   UnityWebRequest.Get(SslDetector.IsSecureConnection()
                                           ? "https://auth.settings-host.example/content/public/get_settings"
                                           : "http://auth.settings-host.example/content/public/get_settings"))
            {
                // The using block disposes the request once the coroutine resumes and finishes.
                yield return dataRequest.SendWebRequest();
                // On an HTTP or network error nothing is stored, so the manager stays
                // uninitialized and nothing here retries the request.
                if (!dataRequest.isHttpError && !dataRequest.isNetworkError)
                {
                    // Only the "data" member is kept; the rest of the response is dropped.
                    _jsonNode = JSON.Parse(dataRequest.downloadHandler.text)["data"].AsObject;
                }
            }
        }

        public bool IsInitialized()
        {
            return _jsonNode != null;
        }

        public string GetMoreGamesButtonLink()
        {
            // Each ?. stops at a null node, so with no data the fixed fallback link is returned.
            return _jsonNode?["more-games"]?[Region]?.Value ?? "http://iogames.space";
        }

        public bool IsBottomBannerEnabled()
        {
            // Enabled unless the stored value is "false" in any letter case; with no data the
            // chain yields null, which differs from "false", so banners default to on. The right
            // and death banner checks below follow the same rule.
            return _jsonNode?["ads"]?[Region]?["bottom-banner"]?.Value?.ToLower() != "false";
        }

        public bool IsRightBannerEnabled()
        {
            return _jsonNode?["ads"]?[Region]?["right-banner"]?.Value?.ToLower() != "false";
        }
        public bool IsDeathBannerEnabled()
        {
            return _jsonNode?["ads"]?[Region]?["death-banner"]?.Value?.ToLower() != "false";
        }
        
        public GameBannerData GetGameBanner()
        {
            // The section for the current language is tried first, then "common".
            var language = _localizationSystem.GetCurrentId();
            // When _jsonNode is null the whole chain, AsBool included, short-circuits to null, and
            // null == true is false, so the branch is skipped.
            if (_jsonNode?["game-banner"]?[language]?["enabled"].AsBool == true)
            {
                var url = _jsonNode?["game-banner"]?[language]?["url"].Value ?? "";
                var thumbnailUrl = _jsonNode?["game-banner"]?[language]?["thumbnail"].Value ?? "";
                // Both links are required; an enabled entry missing either one falls through to
                // the "common" section.
                if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(thumbnailUrl))
                {
                    return new GameBannerData()
                    {
                        Url          = url,
                        ThumbnailUrl = thumbnailUrl
                    };
                }
            }
            if (_jsonNode?["game-banner"]?["common"]?["enabled"].AsBool == true)
            {
                var url = _jsonNode?["game-banner"]?["common"]?["url"].Value ?? "";
                var thumbnailUrl = _jsonNode?["game-banner"]?["common"]?["thumbnail"].Value ?? "";
                if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(thumbnailUrl))
                {
                    return new GameBannerData()
                    {
                        Url          = url,
                        ThumbnailUrl = thumbnailUrl
                    };
                }
            }

            // Null tells the caller there is no banner to show.
            return null;
        }

        public TextBannerData GetTextBanner()
        {
            var language = _localizationSystem.GetCurrentId();
            if (_jsonNode?["text-banner"]?[language]?["enabled"].AsBool == true)
            {
                var url = _jsonNode?["text-banner"]?[language]?["url"].Value ?? "";
                var text = _jsonNode?["text-banner"]?[language]?["text"].Value ?? "";
                // Unlike the game banner, only the text is required; Url may come back empty.
                if (!string.IsNullOrEmpty(text))
                {
                    return new TextBannerData()
                    {
                        Url  = url,
                        Text = text
                    };
                }
            }
            if (_jsonNode?["text-banner"]?["common"]?["enabled"].AsBool == true)
            {
                var url  = _jsonNode?["text-banner"]?["common"]?["url"].Value  ?? "";
                var text = _jsonNode?["text-banner"]?["common"]?["text"].Value ?? "";
                if (!string.IsNullOrEmpty(text))
                {
                    return new TextBannerData()
                    {
                        Url  = url,
                        Text = text
                    };
                }
            }

            // Null when neither section has an enabled entry with text.
            return null;
        }

        public FeaturedYoutuber[] GetFeaturedYoutubers(int size)
        {
            // An absent or empty array for the current language falls back to the "common" array.
            var data = _jsonNode?["youtube"]?[_localizationSystem.GetCurrentId()]?.AsArray;
            if (data == null || data.Count == 0)
            {
                data = _jsonNode?["youtube"]?["common"]?.AsArray;
            }
            if (data != null && data.Count > 0)
            {
                // Ordering by a fresh random key shuffles the entries, then Take keeps at most
                // size of them: with 5 entries and size 3 the result is 3 distinct random entries,
                // size 10 returns all 5, and size 0 gives an empty array.
                return data.Children.OrderBy(x => UnityEngine.Random.Range(0f, 1f)).Take(size).
                            Select(x => new FeaturedYoutuber()
                            {
                                ThumbnailUrl = x["texture"].Value,
                                Url          = x["url"]
                            }).ToArray();
            }

            // Without any data the result is this single built-in entry, whatever size was asked
            // for.
            return new[]
            {
                new FeaturedYoutuber
                {
                    ThumbnailUrl = "https://images.settings-host.example/featured-creator.jpg",
                    Url          = "https://video.featured-creator.example/watch"
                }
            };
        }

        public FeaturedYoutuber GetFeaturedYoutuber()
        {
            var data = _jsonNode?["youtube"]?[_localizationSystem.GetCurrentId()]?.AsArray;
            if (data == null || data.Count == 0)
            {
                data = _jsonNode?["youtube"]?["common"]?.AsArray;
            }
            if (data != null && data.Count > 0)
            {
                // The integer overload of Random.Range excludes the upper bound, so the index runs
                // from 0 to Count - 1.
                var obj = data[UnityEngine.Random.Range(0, data.Count)].AsObject;
                return new FeaturedYoutuber()
                {
                    ThumbnailUrl = obj["texture"].Value,
                    Url          = obj["url"]
                };
            }

            return new FeaturedYoutuber
            {
                ThumbnailUrl = "https://images.settings-host.example/featured-creator.jpg",
                Url          = "https://video.featured-creator.example/watch"
            };
        }
    }
}
