/*
 * Runs one server request through Unity's WWW and records its outcome. Parameters are collected
 * into a form, and ExecuteInternal sends it through the owning WwwServerApi as a coroutine, then
 * checks and deserializes the reply and records status, error code and data. Parameters must be
 * added before execution, because the form is read only once, when the WWW is created. The generic
 * subclass just casts the deserialized object to T.
 */
using Cricket.Messaging;
using PrineFen.Foundation;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{

    #region - Classes -
    // *** Public
    /// <summary>
    /// Concrete WWW server request.
    /// </summary>
    /// <typeparam name="T">Type of the request data.</typeparam>
    internal class WwwServerRequest<T> : WwwServerRequest, IWwwServerDataRequest<T>
        where T : class, new()
    {
        #region - Contructors -
        public WwwServerRequest(WwwServerApi serverApi, string requestName, string requestUrl, bool isRawRequest)
            : this(serverApi, requestName, requestUrl)
        {
            // Raw requests skip response checking and deserialization in ExecuteInternal, so no
            // data object is produced for them.
            IsRawRequestInternal = isRawRequest;
        }

        public WwwServerRequest(WwwServerApi serverApi, string requestName, string requestUrl)
            : base(serverApi, typeof(T), requestName, requestUrl)
        {
        }
        #endregion - Contructors -

        #region - IServerDataRequest<T> -
        public T Data
        {
            get
            {
                // The as cast yields null instead of throwing when the deserialized object is not
                // a T.
                return RawData as T;
            }
        }
        #endregion - IServerDataRequest<T> -
    }


    // *** Internal

    /// <summary>
    /// The concrete www server request.
    /// </summary>
    internal class WwwServerRequest : ServerApiRequest, IWwwServerDataRequest
    {
        #region - Constants -
        protected const float cPixelsPerUnit = 100.0f;
        /// <summary>
        /// This is a centred pivot for sprites built in SpriteFromWww; with cPixelsPerUnit at 100,
        /// a 200x100 texture spans 2x1 world units.
        /// </summary>
        protected Vector2 PivotInternal
        {
            get { return new Vector2(0.5f, 0.5f); }
        }
        #endregion - Constants -

        #region - Contructors -
        public WwwServerRequest(WwwServerApi serverApi, Type dataType, string requestName, string requestUrl, bool isRawRequest)
            : this(serverApi, dataType, requestName, requestUrl)
        {
            IsRawRequestInternal = isRawRequest;
        }

        public WwwServerRequest(WwwServerApi serverApi, Type dataType, string requestName, string requestUrl)
            : base(serverApi, requestName, requestUrl)
        {
            DataTypeInternal = dataType;
        }
        #endregion - Contructors -
        #region - Properties -
        protected int ErrorCodeInternal { get; set; }
        protected string ErrorDescriptionInternal { get; set; }
        protected object DataInternal { get; set; }
        protected WWW WwwInternal { get; set; }
        protected WWWForm WwwFormInternal { get; set; }
        /// <summary>
        /// This is a copy of the form fields for logging, created only if ServerApi.LogEnabled is
        /// true when the form is first made, and handed to CreateWww along with the form.
        /// </summary>
        protected Dictionary<string, string> WwwFromParamsInternal { get; set; }
        protected bool IsRawRequestInternal { get; set; }
        protected Type DataTypeInternal { get; set; }
        #endregion - Properties -

        #region - Methods -
        public void AddParam(string key, JSONNode value)
        {
            // The node's JSON text from ToString is sent as a plain string field.
            AddParam(key, value.ToString());
        }

        public void AddParam(string paramName, string paramValue)
        {
            if (WwwFormInternal == null)
            {
                WwwFormInternal = new WWWForm();

                if (ServerApi.LogEnabled)
                {
                    WwwFromParamsInternal = new Dictionary<string, string>();
                }
            }

            WwwFormInternal.AddField(paramName, paramValue);

            if (ServerApi.LogEnabled)
            {
                var paramKey = paramName;
                int i = 1;
                // Only the log copy renames duplicate names, while the form receives every field
                // under its real name. For example, adding "id" three times logs "id", "1_id",
                // "2_id".
                while (WwwFromParamsInternal.ContainsKey(paramKey))
                {
                    paramKey = string.Format("{0}_{1}", i, paramName);
                    i++;
                }

                WwwFromParamsInternal.Add(paramKey, paramValue);
            }
        }

        public void AddBinaryData(string paramName, byte[] data, string fileName = "", string imageType = "")
        {
            if (WwwFormInternal == null)
            {
                WwwFormInternal = new WWWForm();

                if (ServerApi.LogEnabled)
                {
                    WwwFromParamsInternal = new Dictionary<string, string>();
                }
            }

            WwwFormInternal.AddBinaryData(paramName, data, fileName, imageType);

            if (ServerApi.LogEnabled)
            {
                // Only the field name is logged, not the bytes, and a name already in the log copy
                // makes Dictionary.Add throw ArgumentException.
                WwwFromParamsInternal.Add(paramName, paramName);
            }
        }

        protected override IEnumerator ExecuteInternal()
        {
            // Requests with at least one added field go out with the form; otherwise CreateWww
            // gets only the name and URL.
            if (WwwFormInternal != null)
            {
                WwwInternal = ServerApi.CreateWww(Name, Url, WwwFormInternal, WwwFromParamsInternal);
            }
            else
            {
                WwwInternal = ServerApi.CreateWww(Name, Url);
            }

            // Yielding the WWW suspends the coroutine until the download finishes, so the code
            // below sees the completed response.
            yield return WwwInternal;

            // Raw requests are marked successful without inspecting the response; callers read
            // WwwData or SpriteFromWww themselves.
            if (IsRawRequestInternal)
            {
                Status = EServerRequestStatus.Success;

                yield break;
            }

            int errorCode;
            string errorDescription;
            // CheckWwwResponse supplies the code and description in both branches, so they are
            // stored on failure too.
            if (ServerApi.CheckWwwResponse(Name, WwwInternal, out errorCode, out errorDescription))
            {
                ErrorCodeInternal = errorCode;
                ErrorDescriptionInternal = errorDescription;

                string errorMessage;
                // A null result means deserialization failed, and the returned errorMessage then
                // becomes the request's ErrorMessage.
                DataInternal = ServerApi.DeserializeResponse(DataTypeInternal, Name, WwwInternal.text, out errorMessage);

                if (DataInternal != null)
                {
                    Status = EServerRequestStatus.Success;
                }
                else
                {
                    Status = EServerRequestStatus.Failure;
                    ErrorMessage = errorMessage;
                }
            }
            else
            {
                // When the response is rejected, the message comes from the WWW's own error text
                // and the numeric code is also exposed through ErrorCode.
                ErrorCodeInternal = errorCode;
                ErrorDescriptionInternal = errorDescription;

                Status = EServerRequestStatus.Failure;
                ErrorMessage = WwwInternal.error;
                ErrorCode = ErrorCodeInternal;
            }
        }
        #endregion - Methods -

        #region - IServerDataRequest -
        /// <summary>
        /// Gets the type of the error.
        /// </summary>
        /// <value>The type of the error.</value>
        public EServerErrorType ErrorType
        {
            get
            {
                // A direct enum cast keeps any code that has no matching EServerErrorType member
                // as its plain numeric value.
                return (EServerErrorType)ErrorCodeInternal;
            }
        }

        /// <summary>
        /// Gets the error description.
        /// </summary>
        /// <value>The error description.</value>
        public string ErrorDescription
        {
            get
            {
                return ErrorDescriptionInternal;
            }
        }
        #endregion - IServerDataRequest -
        #region - IWwwServerDataRequest -
        /// <summary>
        /// Gets the WWW data object.
        /// </summary>
        public WWW WwwData
        {
            get
            {
                CheckStatus();
                return WwwInternal;
            }
        }

        public Sprite SpriteFromWww
        {
            get
            {
                CheckStatus();

                // LoadImage replaces the 1x1 size with the decoded image's dimensions, so the rect
                // below uses the real width and height.
                Texture2D texture = new Texture2D(1, 1);
                texture.LoadImage(WwwInternal.bytes);

                var rect = new Rect(0.0f, 0.0f, texture.width, texture.height);
                texture.filterMode = FilterMode.Bilinear;
                texture.wrapMode = TextureWrapMode.Clamp;

                // Every access decodes the bytes again and creates a new texture and sprite.
                return Sprite.Create(texture, rect, PivotInternal, cPixelsPerUnit);
            }
        }
        #endregion - IWwwServerDataRequest -

        #region - Raw data -
        public object RawData
        {
            get
            {
                // This is null for raw requests and for failed deserialization, since only the
                // parsing path assigns a non-null DataInternal.
                CheckStatus();

                return DataInternal;
            }
        }
        #endregion - Raw data -
    }
    #endregion - Classes -
}
