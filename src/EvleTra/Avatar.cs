namespace EvleTra
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    ///     The avatar.
    /// </summary>
    public class Avatar
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Avatar" /> class.
        /// </summary>
        public Avatar()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Avatar" /> class.
        /// </summary>
        /// <param name="data">
        ///     The data.
        /// </param>
        public Avatar(JToken data)
        {
            // Missing keys leave name or url null; a null data token throws here.
            this.name = data.Value<string>("name");
            this.url = data.Value<string>("url");
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        ///     Gets or sets the url.
        /// </summary>
        public string url { get; set; }
    }

    /// <summary>
    ///     The avatar data.
    /// </summary>
    public class AvatarData
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AvatarData" /> class.
        /// </summary>
        public AvatarData()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="AvatarData" /> class.
        /// </summary>
        /// <param name="_data">
        ///     The _data.
        /// </param>
        public AvatarData(JToken _data)
        {
            // A missing "data" key leaves the data list null instead of empty, so callers must
            // check for null before iterating.
            var dataArr = _data.Value<JArray>("data");
            if (dataArr != null)
            {
                this.data = new System.Collections.Generic.List<Avatar>();

                for (var i = 0; i < dataArr.Count; i++)
                {
                    this.data.Add(new Avatar(dataArr[i]));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the data.
        /// </summary>
        public System.Collections.Generic.List<Avatar> data { get; set; }
    }

    /// <summary>
    ///     The set avatar result.
    /// </summary>
    public class SetAvatarResult
    {
        /// <summary>
        ///     The name.
        /// </summary>
        public string name;

        /// <summary>
        ///     The url.
        /// </summary>
        public string url;

        /// <summary>
        ///     The error.
        /// </summary>
        public bool error;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SetAvatarResult" /> class.
        /// </summary>
        /// <param name="_data">
        ///     The _data.
        /// </param>
        /// <param name="_error">
        ///     The _error.
        /// </param>
        public SetAvatarResult(JToken _data, bool _error)
        {
            // Both fields are read even when _error is set, so _data must not be null here.
            this.name = _data.Value<string>("name");
            this.url = _data.Value<string>("url");
            this.error = _error;
        }
    }

    /// <summary>
    ///     The set nickname result.
    /// </summary>
    public class SetNickNameResult
    {
        /// <summary>
        ///     The nick_updated_at.
        /// </summary>
        public int nick_updated_at;

        /// <summary>
        ///     The nickname.
        /// </summary>
        public string nickname;

        /// <summary>
        ///     The error.
        /// </summary>
        public bool error;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SetNickNameResult" /> class.
        /// </summary>
        public SetNickNameResult(JToken _data, bool _error)
        {
            // On a null payload only the error flag is set, and nick_updated_at stays 0.
            if (_data != null)
            {
                this.nick_updated_at = _data.Value<int>("nick_updated_at");
                this.nickname = _data.Value<string>("nickname");
            }
            
            this.error = _error;
        }
    }

    /// <summary>
    ///     The set privacy status result.
    /// </summary>
    public class SetPrivacyStatusResult
    {
        /// <summary>
        ///     The status.
        /// </summary>
        public bool status;

        /// <summary>
        ///     The error.
        /// </summary>
        public bool error;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SetPrivacyStatusResult" /> class.
        /// </summary>
        public SetPrivacyStatusResult(bool _status, bool _error)
        {
            // Holds only the flags passed in; nothing is parsed here.
            this.status = _status;
            this.error = _error;
        }
    }
}
