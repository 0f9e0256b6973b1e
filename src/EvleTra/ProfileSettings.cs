/*
 * ProfileSettings and ProfileExtra read two small account objects: one holds setting strings and
 * flags, the other two timestamps. Both cast the token to JObject first and then read fixed keys.
 * The parameterless constructors leave every property at its default.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class ProfileSettings
    {
        public ProfileSettings()
        {
        }

        public ProfileSettings(JToken settingsData)
        {
            JObject jObject = settingsData.Value<JObject>();
            TestGroup = jObject.Value<string>("test_group");
            ChatConfig = jObject.Value<string>("chat_config");
            IsPrivate = jObject.Value<bool>("is_private");

            // Both timestamps are direct int reads, so a missing key gives 0.
            NicknameUpdatedAt = jObject.Value<int>("nickname_updated_at");
            AvatarUploadedAt = jObject.Value<int>("avatar_uploaded_at");
        }

        public string TestGroup
        {
            get; set;
        }

        public string ChatConfig
        {
            get; set;
        }

        public bool IsPrivate
        {
            get; set;
        }

        public int NicknameUpdatedAt
        {
            get; set;
        }

        public int AvatarUploadedAt
        {
            get; set;
        }
    }

    public class ProfileExtra
    {
        public ProfileExtra()
        {
        }

        public ProfileExtra(JToken profileExtra)
        {
            JObject jObject = profileExtra.Value<JObject>();
            // These timestamps go through SharedTransformers.TransformLong on the raw JValue and
            // come out as long, while ProfileSettings reads its timestamps as int.
            DailyLoginBonusClaimedAt = SharedTransformers.TransformLong(
                (JValue)jObject.Value<JToken>("daily_login_bonus_claimed_at"));
            VIPEndsAt = SharedTransformers.TransformLong((JValue)jObject.Value<JToken>("vip_ends_at"));
        }

        public long DailyLoginBonusClaimedAt
        {
            get; set;
        }

        public long VIPEndsAt
        {
            get; set;
        }
    }
}
