/*
 * Per-user chat moderation state: mute end, moderation weight, complaints received and complaints
 * sent. Each mutating call marks the owner's block in the shared ModifiedBlocksBase. Received
 * complaints count each distinct actor once and all reset once none arrives within the timeout.
 * Sent complaints form a time-ordered list that ages out from the front and limits how many and
 * against whom this user can complain. Save writes the layout Load reads when old is false; the
 * old layout holds only the mute end and a moderator flag.
 */
using System;
using System.Collections.Generic;
using Common.Nexus;
using Common.Objects;
using TorriRex.Model.Users;

namespace Common.Net
{
    public class UserChat
    {
        private readonly ModifiedBlocksBase _modified;
        private readonly int _block;
        private int _narkCount;
        /// <summary>
        /// Distinct actors who complained; only the first _narkCount entries are in use.
        /// </summary>
        private ObjectId[] _narks;
        private int _complaintsWeight;
        /// <summary>
        /// Time of the newest counted complaint; the reset window runs from it.
        /// </summary>
        private DateTime _lastComplaintReceived;
        private int _moderationWeight;
        private DateTime _muteEnd = DateTime.MinValue;
        /// <summary>
        /// Complaints this user sent with their times, oldest first because entries are appended
        /// with the current time.
        /// </summary>
        private List<KeyValuePair<ObjectId, DateTime>> _sentComplaints;

        public UserChat(ModifiedBlocksBase modified, int block)
        {
            _modified = modified;
            _block = block;
        }

        public DateTime MuteEnd
        {
            get { return _muteEnd; }
            set
            {
                _muteEnd = value;
                Modified();
            }
        }

        public int ModerationWeight
        {
            get { return _moderationWeight; }
            set
            {
                _moderationWeight = value;
                Modified();
            }
        }

        public bool Moderator
        {
            // Old-format data maps the moderator flag to 100 or 1, which this threshold matches.
            get { return _moderationWeight >= 100; }
        }

        public int ReceiveComplaint(ObjectId actor, int weight, TimeSpan timeout)
        {
            // Returns the total weight. A repeat from the same actor changes nothing; capacity
            // grows as count * 2 + 3, so 0, 3, 9, 21.
            var now = Cleanup(timeout);

            for(var i = 0; i != _narkCount; i++)
            {
                if(_narks[i] == actor)
                {
                    return _complaintsWeight;
                }
            }
            if(_narks == null || _narks.Length <= _narkCount)
            {
                var tmp = new ObjectId[_narkCount * 2 + 3];
                if(_narkCount > 0)
                {
                    Array.Copy(_narks, tmp, _narkCount);
                }
                _narks = tmp;
            }
            _narks[_narkCount] = actor;
            _narkCount += 1;
            _lastComplaintReceived = now;
            _complaintsWeight += weight;
            Modified();
            return _complaintsWeight;
        }

        private void Modified()
        {
            _modified.Set(_block);
        }

        public ComplaintReply SendComplaint(int command, ObjectId victim, TimeSpan timeout, int count)
        {
            var now = DateTime.UtcNow;

            if(_sentComplaints != null)
            {
                // Expired entries sit only at the front because the list is in time order. With
                // count 3 and three fresh entries, a fourth call gets TooMany before the victim is
                // checked.
                while(_sentComplaints.Count > 0 && now >= _sentComplaints[0].Value + timeout)
                {
                    _sentComplaints.RemoveAt(0);
                }

                if(_sentComplaints.Count >= count)
                {
                    return ComplaintReply.TooMany;
                }

                for(var i = 0; i != _sentComplaints.Count; i++)
                {
                    if(_sentComplaints[i].Key == victim)
                    {
                        return ComplaintReply.AlreadyComplainted;
                    }
                }
            }
            else
            {
                _sentComplaints = new List<KeyValuePair<ObjectId, DateTime>>();
            }

            _sentComplaints.Add(new KeyValuePair<ObjectId, DateTime>(victim, now));
            Modified();
            return ComplaintReply.Success;
        }

        public void Load(bool old, ByteReader reader)
        {
            if(old)
            {
                _muteEnd = reader.ReadDateTime();
                // The moderator flag is optional and read only if bytes remain.
                _moderationWeight = (reader.Left > 0 && reader.ReadBool())? 100 : 1;
            }
            else
            {
                // Skips the leading 1 that Save writes.
                reader.Read7BitEncodedInt(); // stub
                _muteEnd = reader.ReadDateTime();
                _moderationWeight = reader.Read7BitEncodedInt();
                _narkCount = reader.Read7BitEncodedInt();
                if(_narkCount > 0)
                {
                    _narks = new ObjectId[_narkCount];
                    for(var i = 0; i != _narkCount; i++)
                    {
                        _narks[i] = reader.ReadObjectId();
                    }
                    // Weight and last time are stored only when there are complainers, matching
                    // Save.
                    _complaintsWeight = reader.Read7BitEncodedInt();
                    _lastComplaintReceived = reader.ReadDateTime();
                }
                else
                {
                    _narks = null;
                }
                var start = reader.Position;
                if(reader.Read7BitEncodedInt() > 0)
                {
                    _sentComplaints = new List<KeyValuePair<ObjectId, DateTime>>();
                    // The count is peeked and rewound so ReadList reads it itself, the layout
                    // WriteList produces; a zero count leaves _sentComplaints as it was.
                    reader.Rewind(start);
                    reader.ReadList(_sentComplaints, r =>
                    {
                        var victim = r.ReadObjectId();
                        var complaitned = r.ReadDateTime();
                        return new KeyValuePair<ObjectId, DateTime>(victim, complaitned);
                    });
                }
            }
        }

        public void Save(ByteWriter writer)
        {
            writer.Write7BitEncodedInt(1);
            writer.WriteDateTime(_muteEnd);
            writer.Write7BitEncodedInt(_moderationWeight);
            writer.Write7BitEncodedInt(_narkCount);
            if(_narkCount > 0)
            {
                for(var i = 0; i != _narkCount; i++)
                {
                    writer.WriteObjectId(_narks[i]);
                }
                writer.Write7BitEncodedInt(_complaintsWeight);
                writer.WriteDateTime(_lastComplaintReceived);
            }

            if(_sentComplaints == null)
            {
                writer.Write7BitEncodedInt(0);
            }
            else
            {
                writer.WriteList(_sentComplaints, (w, p) =>
                {
                    w.WriteObjectId(p.Key);
                    w.WriteDateTime(p.Value);
                });
            }
        }

        private DateTime Cleanup(TimeSpan timeout)
        {
            var now = DateTime.UtcNow;

            // With a 60-minute timeout and complaints at minutes 0 and 30, the counters reset on
            // the first complaint at minute 90 or later.
            if(_narkCount > 0 && now >= _lastComplaintReceived + timeout)
            {
                _narkCount = 0;
                _complaintsWeight = 0;
            }

            return now;
        }
    }
}
