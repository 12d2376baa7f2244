namespace CricketManager.Game
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Facebook.Unity;
    using static CricketManager.Game.Helper;
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>
    /// Обертка для более удобной работы с плагином Facebook
    /// Содержит обработку авторизации и публикации данных и постов
    /// </summary>
    public static class FacebookPlugin
    {
        /// <summary>
        /// The number of forced token refresh attempts before a full relogin is tried.
        /// </summary>
        private const int cTokenRefreshCount = 20;
        /// <summary>
        /// The logout wait limit in seconds of frame time.
        /// </summary>
        private const float cFacebookLogoutTime = 20f;

        private static readonly Uri _appUri = new Uri("https://fb.me/YOUR_APP_LINK_ID");
        private static readonly Uri _imageUri = new Uri("http://staging.cricket.example/img/appIcons.png");

        /// <summary>
        /// The names are concatenated into one comma-separated string, so this array holds a single
        /// element.
        /// </summary>
        private static readonly string[] _fbPermissions = new string[]
        {
            // PUBLIC PROFILE : user_friends, user_about_me, email(basic) user_location
            // EVENTS : user_events
            // GAMES : user_games_activity
            // TIMELINE : user_posts, publish_pages, publish_actions, manage_pages
            // INVITATION : rsvp_event
            "user_friends" + ", " +
            "public_profile" + ", " +
            "user_about_me" + ", " +
            "email" + ", " +
            "user_events" + ", " +
            "user_games_activity" + ", " +
            "user_posts" + ", " +
            "publish_pages" + ", " +
            "publish_actions" + ", " +
            "manage_pages" + ", " +
            "rsvp_event"
        };

        private static int _refreshTryCount = 0;
        private static bool _reloginFired = false;

        #region ShareParameters

        static Uri _contentUrl = null;
        static string _contentTitle = string.Empty;
        static string _contentDescription = string.Empty;
        static Uri _photoUrl = null;

        #endregion

        public static void Share(Uri contentUrl = null, string contentTitle = "",
                                 string contentDescription = "", Uri photoUrl = null,
                                 Action<IShareResult> callback = null,
                                 Action onLoginError = null)
        {
            // The share data is kept in static fields because the FB.Init and login callbacks take
            // no arguments. A second Share call before the first completes overwrites them.
            _contentUrl         = contentUrl;
            _contentTitle       = contentTitle;
            _contentDescription = contentDescription;
            _photoUrl           = photoUrl;

            if (FB.IsInitialized)
            {
                CheckFacebookLogin();
            }
            else
            {
                // Unlike CheckFacebookInitialization, this init passes no hide handler.
                FB.Init(CheckFacebookLogin);
            }
        }

        public static void Share(EShareImageType shareImageType, string contentTitle = "",
                                 string contentDescription = "", Uri photoUrl = null,
                                 Action<IShareResult> callback = null)
        {
            
        }

        /// <summary>
        /// Процедура входа в аккаунт на Facebook
        /// </summary>
        /// <param name="callback">Callback. Вызывается после успешного входа в аккаунт</param>
        /// <param name="onLoginError">Callback. Вызывается при ошибке авторизации</param>
        public static void Login(Action<ILoginResult> callback, Action onLoginError)
        {
            CheckFacebookInitialization(callback, onLoginError);
        }

        /// <summary>
        /// Процедура выхода с аккаунта Facebook
        /// </summary>
        /// <param name="callback">Вызывается после выхода из аккаунта</param>
        public static void Logout(Action callback)
        {
            if (FB.IsInitialized)
            {
                ProcessLogout(callback);
            }
            else
            {
                FB.Init(delegate { ProcessLogout(callback); });
            }
        }

        public static void SendAppRequest(IEnumerable<string> ids, FriendInvitationPostInfo info, Action<IAppRequestResult> callback, Action onLoginError = null)
        {
            CheckFacebookInitialization(callback, onLoginError, ids, info);
        }

        /// <summary>
        /// Процедура приглашения друзей в игру через App Invite от Facebook
        /// </summary>
        /// <param name="callback">Вызывается после успешной инициализации процесса рекомендации</param>
        /// <param name="onLoginError">Callback. Вызывается при ошибке авторизации</param>
        public static void SendAppInvite(Action<IAppInviteResult> callback, Action onLoginError)
        {
            CheckFacebookInitialization(callback, onLoginError);
        }

        /// <summary>
        /// Внутренняя процедура для заверщения сессии Facebook
        /// </summary>
        /// <param name="callback">Вызывается после выхода из аккаунта</param>
        private static void ProcessLogout(Action callback)
        {
            // A static class cannot host a coroutine, so it runs on AppRoot.Instance, which must
            // exist at this point.
            AppRoot.Instance.StartCoroutine(LogOutRoutine(callback));
        }

        private static IEnumerator LogOutRoutine(Action callback)
        {
            Debug.LogWarning("Facebook logout started");

            float timer = 0f;

            FB.LogOut();

            // Waits until FB.IsLoggedIn turns false or 20 seconds of frame time pass.
            // Time.deltaTime is scaled, so the timer does not advance while Time.timeScale is 0.
            while (FB.IsLoggedIn && timer < cFacebookLogoutTime)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            Debug.LogWarning("Facebook logout ended");

            // Runs after both a completed logout and a timeout, so the caller cannot tell them
            // apart.
            Helper.Callback.Invoke(callback);
        }

        /// <summary>
        /// Внутренняя процедура проверки инициализации плагина Facebook
        /// </summary>
        /// <typeparam name="T">Тип ожидаемого результата</typeparam>
        /// <param name="callback">Вызывается после успешного входа в аккаунт</param>
        /// <param name="onLoginError">Callback. Вызывается при ошибке авторизации</param>
        /// <param name="args">Дополнительные данные</param>
        private static void CheckFacebookInitialization<T>(Action<T> callback, Action onLoginError, params object[] args)
            where T : IResult
        {
            if (FB.IsInitialized == false)
            {
                Debug.Log("Start Facebook initialization");
                // OnHideUnity is passed as the hide callback and has an empty body.
                FB.Init(() => { CheckFacebookLoginState(callback, onLoginError, args); }, OnHideUnity);
            }
            else
            {
                Debug.Log("Facebook already initialized. Start application activation");
                CheckFacebookLoginState(callback, onLoginError, args);
            }
        }

        /// <summary>
        /// Внутренняя процедура проверки возможности входа в аккаунт на Facebook
        /// </summary>
        /// <typeparam name="T">Тип ожидаемого результата</typeparam>
        /// <param name="callback">Вызывается после успешного входа в аккаунт</param>
        /// <param name="onLoginError">Callback. Вызывается при ошибке авторизации</param>
        /// <param name="args">Дополнительные данные</param>
        private static void CheckFacebookLoginState<T>(Action<T> callback, Action onLoginError,
                                                       params object[] args)
        {
            if (FB.IsLoggedIn)
            {
                Debug.Log("Facebook already logged in. Refreshing access token");
                // Even an active session gets a token refresh before the requested action runs.
                FB.Mobile.RefreshCurrentAccessToken(
                        delegate(IAccessTokenRefreshResult result)
                        {
                            CheckRefreshedAccessToken(result, callback, onLoginError, args);
                        }
                );
            }
            else
            {
                Debug.Log("Logging in to Facebook");
                FB.LogInWithReadPermissions(_fbPermissions,
                                                   (result) => LoginCallback(result, callback, onLoginError, args));
            }
        }

        /// <summary>
        /// Внутренняя процедура проверки обновленного токена доступа к системе Facebook
        /// </summary>
        /// <typeparam name="T">Тип ожидаемого результата</typeparam>
        /// <param name="result">Результат проверки токена доступа</param>
        /// <param name="callback">Вызывается после успешного входа в аккаунт</param>
        /// <param name="onLoginError">Callback. Вызывается при ошибке авторизации</param>
        /// <param name="args">Дополнительные данные</param>
        private static void CheckRefreshedAccessToken<T>(IAccessTokenRefreshResult result, Action<T> callback,
                                                         Action onLoginError, params object[] args)
        {
            // A refresh counts as successful only with a non-null token whose string is non-empty.
            if (result.AccessToken != null && string.IsNullOrEmpty(result.AccessToken.TokenString) == false)
            {
                Debug.Log("Facebook token updated: " + result.AccessToken);
                // The refreshed token is wrapped in a LoginResult so the refresh path goes through
                // LoginCallback exactly like a fresh login.
                ILoginResult facebookResult = new LoginResult( new ResultContainer("Already logged in.")){ AccessToken = result.AccessToken};
                LoginCallback(facebookResult, callback, onLoginError, args);
            }
            else
            {
                Debug.Log("Facebook token not updated. Start forced refresh");

                // The refresher works with login results, so the callback is wrapped to dispatch
                // on T with the original args once a token is obtained.
                AppRoot.Instance.StartCoroutine(TokenRefresher(r => ProcessFacebookCallback(r, callback, args), onLoginError, args));
            }
        }

        /// <summary>
        /// Корутина для принудительного обновления токена доступа к Facebook
        /// Обновляет токен определенное кол-во раз
        /// При успехе выполняет callback
        /// При ошибке проверяет кол-во попыток входа
        /// При необходимости выполняет полную повторную авторизацию
        /// </summary>
        /// <param name="callback">Вызывается после успешного входа в аккаунт</param>
        /// <param name="onLoginError">Callback. Вызывается при ошибке авторизации</param>
        /// <param name="args">Дополнительные данные</param>
        private static IEnumerator TokenRefresher(Action<ILoginResult> callback, Action onLoginError,
                                                  params object[] args)
        {
            bool proceed  = false;
            bool finished = false;

            // The attempt counter is a static field, so the 20-attempt budget is shared by every
            // forced refresh started through this class rather than counted per call.
            while (_refreshTryCount < cTokenRefreshCount)
            {
                // Cleared each pass so the wait below blocks until this attempt's own result
                // arrives.
                proceed = false;

                ++_refreshTryCount;

                FB.Mobile.RefreshCurrentAccessToken(delegate(IAccessTokenRefreshResult result)
                {
                    if (result.AccessToken != null && string.IsNullOrEmpty(result.AccessToken.TokenString) == false)
                    {
                        Debug.LogWarning("Facebook token updated");

                        ILoginResult facebookResult = new LoginResult(new ResultContainer("Already logged in.")){ AccessToken = result.AccessToken };
                        LoginCallback(facebookResult, callback, onLoginError, args);

                        finished = true;
                    }
                    else
                    {
                        Debug.LogWarning("Facebook token update failed. Try " + _refreshTryCount);
                        proceed = true;
                    }
                });

                // This check runs straight after the request, before any yield, so it only sees a
                // callback that completed synchronously.
                if (finished)
                    yield break;

                // Waits one frame at a time until a failed attempt sets proceed, then loops for
                // the next attempt.
                while (proceed == false)
                    yield return null;
            }

            // Relogin runs at most once per exhaustion cycle. The flag is set before Login, so a
            // second exhaustion (Login refreshes again, finds the counter already at 20, skips the
            // loop) calls onLoginError and clears the flag for the next cycle.
            if (_reloginFired == false)
            {
                _reloginFired = true;

                Debug.LogWarning("Start Facebook relogin");

                Login(callback, onLoginError);
            }
            else
            {
                Helper.Callback.Invoke(onLoginError);
                _reloginFired = false;
            }
        }

        /// <summary>
        /// Внутренняя процедура обработки ответа на запрос авторизации к Facebook
        /// Если результат отрицательный - выполняет onLoginError
        /// Иначе выполняет ProcessFacebookCallback
        /// </summary>
        /// <typeparam name="T">Тип ожидаемого результата</typeparam>
        /// <param name="loginResult">Результат запроса авторизации к Facebook</param>
        /// <param name="callback">Вызывается после успешного входа в аккаунт</param>
        /// <param name="onLoginError">Callback. Вызывается при ошибке авторизации</param>
        /// <param name="args">Дополнительные данные</param>
        private static void LoginCallback<T>(ILoginResult loginResult, Action<T> callback,
                                             Action onLoginError, params object[] args)
        {
            // Success is decided by FB.IsLoggedIn alone, not by loginResult.Error or Cancelled. A
            // result carrying an error still counts as success while a session is active.
            if (FB.IsLoggedIn)
            {
                Debug.Log("Successfully logged in to Facebook");
                ProcessFacebookCallback(loginResult, callback, args);
            }
            else
            {
                Debug.Log("Facebook login failed");
                Debug.LogError(loginResult.RawResult);
                Helper.Callback.Invoke(onLoginError);
            }
        }

        /// <summary>
        /// Внутренняя процедура обработки действий после входа в аккаунт на Facebook
        /// В зависимости от типа ожидаемого результата вызывает callback
        /// или соответствующий публикатор данных
        /// </summary>
        /// <typeparam name="T">Тип ожидаемого результата</typeparam>
        /// <param name="loginResult">Результат запроса авторизации к Facebook</param>
        /// <param name="callback">Вызывается после успешного входа в аккаунт</param>
        /// <param name="args">Дополнительные данные</param>
        private static void ProcessFacebookCallback<T>(ILoginResult loginResult, Action<T> callback,
                                                       params object[] args)
        {
            // Replacing null keeps the callback.Invoke method groups in the Process methods and
            // the call in the login branch from failing on a null delegate.
            if (callback == null)
            {
                callback = delegate { };
            }

            Debug.Log("ProcessFacebookCallback ");

            Type callbackType = typeof (T);

            Debug.LogFormat("callbackType : {0} ;;;; {1}", callbackType.Name, callbackType.ToString());

            // Dispatch is on the generic type T chosen by the public entry point: Login gives
            // ILoginResult, SendAppInvite gives IAppInviteResult, SendAppRequest gives
            // IAppRequestResult. An unmatched T does nothing.
            if (callbackType == typeof (ILoginResult))
            {
                if (loginResult != null)
                {
                    if (callback != null)
                    {
                        callback((T) loginResult);
                    }
                }
            }
            else if (callbackType == typeof (IAppInviteResult))
            {
                ProcessAppInvite(callback as Action<IAppInviteResult>);
            }
            else if (callbackType == typeof (IShareResult))
            {
                Debug.Log("ProcessShare");
                ProcessShare(callback as Action<IShareResult>, args);
            }
            else if (callbackType == typeof (IAppRequestResult))
            {
                ProcessAppRequest(callback as Action<IAppRequestResult>, args);
            }
        }

        /// <summary>
        /// Внутренняя процедура, начинает процедуру приглашения друзей через App Invite
        /// </summary>
        /// <param name="callback">Вызывается после успешной инициализации процесса рекомендации</param>
        private static void ProcessAppInvite(Action<IAppInviteResult> callback)
        {
            FacebookDelegate<IAppInviteResult> facebookCallback = callback.Invoke;
            FB.Mobile.AppInvite(_appUri, _imageUri, facebookCallback);
        }

        /// <summary>
        /// Внутренняя процедура публикации данных в Facebook Timeline
        /// </summary>
        /// <param name="callback">Вызывается после успешной публикации данных</param>
        /// <param name="args">Ссылка, заголовок, описание и изображение публикации</param>
        private static void ProcessShare(Action<IShareResult> callback, object[] args)
        {
            // The args order must be content URL, title, description, photo URL. A wrong type
            // throws InvalidCastException, and fewer than four items throws
            // IndexOutOfRangeException.
            var contentUrl   = (Uri)args[0];
            var contentTitle = (string)args[1];
            var contentDescription = (string)args[2];
            var photoUrl           = (Uri)args[3];

            Debug.Log("ProcessShare : 0");
            FacebookDelegate<IShareResult> shareCallback = callback.Invoke;

            FB.ShareLink(contentUrl, contentTitle, contentDescription, photoUrl, shareCallback);

            Debug.LogFormat("contentUrl : {0}", contentUrl);
            Debug.LogFormat("title : {0}", contentTitle);
            Debug.LogFormat("description : {0}", contentDescription);
            Debug.LogFormat("photoUrl : {0}", photoUrl);
        }

        /// <summary>
        /// Процедура отправки запроса в игру выбранным друзьям
        /// </summary>
        /// <param name="callback">Вызывается по результату отправки запроса</param>
        /// <param name="args">Идентификаторы получателей и данные сообщения</param>
        private static void ProcessAppRequest(Action<IAppRequestResult> callback, object[] args)
        {
            // The args order must be recipient ids, then post info, as passed by SendAppRequest.
            // The `as` casts give null on a type mismatch, and a null info throws at the
            // dereference below.
            IEnumerable<string> ids = args[0] as IEnumerable<string>;
            FriendInvitationPostInfo info = args[1] as FriendInvitationPostInfo;

            FacebookDelegate<IAppRequestResult> requestCallback = callback.Invoke;

            // The ids are the recipients. Filters, exclusions and the recipient limit are passed
            // null, data is empty, and info.Name becomes the request title.
            FB.AppRequest(info.Message, ids, null, null, null, string.Empty, info.Name, requestCallback);
        }

        /// <summary>
        /// Внутренний обработчик скрытия приложения плагином Facebook
        /// </summary>
        /// <param name="isHidden">Скрыто ли приложение</param>
        private static void OnHideUnity(bool isHidden)
        {
        }

        /// <summary>
        /// Внутренний метод авторизации для настройки статуса
        /// Выполняет процедуру авторизации в Facebook
        /// Если войден - выполняет процедуру Share
        /// </summary>
        private static void CheckFacebookLogin()
        {
            // On this path an existing session is shared into directly, without the token refresh
            // that CheckFacebookLoginState performs.
            if (FB.IsLoggedIn)
            {
                ProcessShare();
            }
            else
            {
                FB.LogInWithReadPermissions(_fbPermissions, OnFacebookLogin);
            }
        }

        /// <summary>
        /// Внутренний callback, выполняется после попытки входа в аккаунт
        /// </summary>
        /// <param name="result">Результат запроса действия</param>
        private static void OnFacebookLogin(ILoginResult result)
        {
            // Sharing needs both no error and no cancel. A failure is only logged, and no callback
            // is reported.
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                ProcessShare();
            }
            else
            {
                Debug.LogErrorFormat("result.Error : {0} ;;; canceled : {1}", result.Error, result.Cancelled);
            }
        }

        private static void ProcessShare()
        {
            // No result callback is passed, so the outcome of this share is not reported to the
            // caller.
            FB.ShareLink(_contentUrl, _contentTitle, _contentDescription, _photoUrl);
        }
    }
}
