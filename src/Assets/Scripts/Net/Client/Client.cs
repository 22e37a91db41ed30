/*
 * Wraps a Mediator built from the client context and exposes its session state, services and
 * current user as properties. The constructor subscribes to successful authentication and to
 * bug-report packets. After a successful login it sends the current UTC time to the garage server.
 * MakeTestUser builds a local user without the server and installs it on the Mediator.
 */
using System;
using Client.Net;
using Common.Net;
using Common.Nexus;

namespace TorriRex.Client.Net {
    public class Client : ClientBase {
        private readonly ILogger _log;

        /// <summary>
        /// The logger is created from Mediator.LogFactory, so it can only be set up after the base
        /// constructor has received the new Mediator.
        /// </summary>
        public Client(IClientContextBase context)
            : base(new Mediator(context)) {
            _log = LogMaker.GetCurrentClassLogger(Mediator.LogFactory);
            Mediator.Auth.Authed += Authed;
            Session.ListenPacket(TorriRex.Model.Net.PacketType.BugReport, BugReport);
        }

        /// <summary>
        /// Casts the base-class value to Mediator; an InvalidCastException is thrown if it holds
        /// any other type.
        /// </summary>
        internal Mediator Mediator {
            get { return (Mediator)ps; }
        }

        public bool Active {
            get { return Mediator.Session.Active; }
        }

        public AuthService Auth {
            get { return Mediator.Auth; }
        }

        public RoomsService Rooms {
            get { return Mediator.Rooms; }
        }

        public GarageService Garage {
            get { return Mediator.Garage; }
        }

        public AdminService Admin {
            get { return Mediator.Admin; }
        }

        public BattleService Battle {
            get { return Mediator.Battle; }
        }

        public ChatService Chat {
            get { return Mediator.Chat; }
        }

        public InfoService Info {
            get { return Mediator.Info; }
        }

        public NotificationService Notifier {
            get { return Mediator.Notifier; }
        }

        public TorriRex.Model.User User {
            get { return Mediator.User; }
        }

        /// <summary>
        /// Reads one string from the packet and logs it at error level.
        /// </summary>
        void BugReport(ByteReader reader) {
            var message = reader.ReadString();
            _log.Error("BugReport: {0}", message);
        }

        /// <summary>
        /// Other results are ignored, so failed logins send nothing to the garage server.
        /// </summary>
        void Authed(AuthResult result) {
            if(result == AuthResult.Success) {
                Garage.Server.Login(DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Builds a user with a default ObjectId and the tutorial ended, then sets four achievement
        /// values; EarnMoney gets its own maximum from GetMax. The user replaces Mediator.User,
        /// which the User property then returns.
        /// </summary>
        public void MakeTestUser() {
            var user = new TorriRex.Model.User(Mediator.LogFactory, Garage.Serialization, default(ObjectId));
            user.MakeDefault();
            user.ForceSetTutorialStage(TorriRex.Model.TutorialState.Ended, false);
            user.ChangeNick("nick");
            user.Achieves.AddValue(TorriRex.Model.Config.AchieveId.BuyShip, 20);
            user.Achieves.AddValue(TorriRex.Model.Config.AchieveId.EarnMoney, user.Achieves.GetMax(TorriRex.Model.Config.AchieveId.EarnMoney));
            user.Achieves.AddValue(TorriRex.Model.Config.AchieveId.CannonKill, 50);
            user.Achieves.AddValue(TorriRex.Model.Config.AchieveId.FinishTutorial, 1);
            Mediator.User = user;
        }
    }
}
