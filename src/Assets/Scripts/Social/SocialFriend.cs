/*
 * Immutable profile of a user on one social platform. It holds the id, names and photo URL filled
 * in from a parsed API reply, plus a conversion of the id to an int login.
 */
using System;

using TorriRex.Common.Net;

namespace UnityClient.Social
{
    public class SocialFriend
    {
        public SocialFriend(Platform socialType, string socialId, string name, string lastName, string photoFullUrl)
        {
            SocialType = socialType;
            SocialId = socialId;
            Name = name;
            LastName = lastName;
            PhotoFullUrl = photoFullUrl;
        }

        public Platform SocialType { get; private set; }

        public string SocialId { get; private set; }

        public string Name { get; private set; }

        public string LastName { get; private set; }

        public string PhotoFullUrl { get; private set; }

        /// <summary>
        /// VK ids are parsed as decimal, so "12345" gives 12345; int.Parse throws on non-digits or
        /// on values beyond the int range. MailRu ids use the string's hash code, and every other
        /// platform, including OK, throws.
        /// </summary>
        public int DatabaseLogin
        {
            get
            {
                if (SocialType == Platform.VK)
                {
                    return int.Parse(SocialId);
                }
                if (SocialType == Platform.MailRu)
                {
                    return SocialId.GetHashCode();
                }
                throw new Exception("Wrong SocialType=" + SocialType);
            }
        }

        public override string ToString()
        {
            return string.Format("{{SocialFriend Type={0}, id={1}, name=\"{2}\", last name=\"{3}\", photoUrl=\"{4}\"}}", SocialType, SocialId, Name, LastName, PhotoFullUrl);
        }
    }
}
