/*
 * Keeps the client's copy of the player's User in step with the server for garage actions.
 * Server-pushed events arrive through the IUserEvents members. Login and update replies rebuild
 * User from tagged binary blocks, and other events patch achievements, rewards, payments, journal
 * counters and config items before raising this class's events. Player actions run against the
 * local User first and are sent through the Server proxy only when the local step succeeds, so
 * both sides apply the same change. Times inside the user data are shifted to local time using the
 * ServerDelta set at login.
 */
using System;
using Common.Nexus;
using Model.Types;
using TorriRex.Common.Net;
using TorriRex.Common.Net.RPC;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Client.Net
{
  public class GarageService : ServiceBase, IUserEvents
  {
    /// <summary>
    /// Built with ServerToLocal, so the time values it decodes depend on the ServerDelta from the
    /// latest LoginReply.
    /// </summary>
    internal readonly UserSerialization Serialization;
    public event Action Entered;
    public event Func<Reward, bool> OnAfterBattleReward;
    public event Action UserUpdated;
    public event Action<AchieveId, int> OnAchieveLevel;
    public event Action<Payment> Payment;
    public event Action<string> PurchaseProcessed;
    public event Action<int[], GameScene[], bool[]> OnFriendsInGame;

    private readonly ILogger _log;
    private readonly IIoProvider _ioProvider;
    private Action _requestAchievesCallback;
    /// <summary>
    /// A reward the server granted after a battle that no OnAfterBattleReward handler accepted. It
    /// waits here until GiveNonReceivedReward applies it.
    /// </summary>
    private Reward? _nonReceivedReward;
    private Config _config;

    internal GarageService(Mediator mediator)
      : base(mediator)
    {
      _log = LogMaker.GetCurrentClassLogger(mediator.LogFactory);
      Serialization = new UserSerialization(mediator.LogFactory, ServerToLocal);
      Session.ListenHandler(6, new UserEventsHandler(this, _log));
      Server = new UserProxy(Session, ObjectId.None);
      _ioProvider = new ConfigIo();
    }

    #region IProxy

    /// <summary>
    /// Answers a RequestAchieves call. The data is read into User.Achieves only while a callback is
    /// pending; otherwise it is logged and dropped. The callback runs before the field is cleared,
    /// so a RequestAchieves made from inside that callback is refused as already waiting.
    /// </summary>
    void IUserEvents.RequestAchievesReply( ByteView data )
    {
      if ( !IsRequestingAchieves() )
      {
        _log.Error( "No callback!" );
        return;
      }
      var reader = ThisThread.Reader( data );
      User.Achieves.Read( reader );
      _requestAchievesCallback();
      _requestAchievesCallback = null;
    }

    void IUserEvents.AfterBattleReward( Reward reward )
    {
      // Stored before the handlers run, so GiveNonReceivedReward still has it if no handler
      // accepts it. With several OnAfterBattleReward subscribers, only the last one's return value
      // decides.
      _nonReceivedReward = reward;
      var hasReceived = false;
      if ( OnAfterBattleReward != null )
        hasReceived = OnAfterBattleReward( reward );

      _log.Info( "Afterbattle reward {0}", hasReceived );

      if ( hasReceived )
      {
        User.GiveReward( _nonReceivedReward.Value, false );
        _nonReceivedReward = null;
      }
    }

    void IUserEvents.LoginReply( DateTime localTime, DateTime serverTime, ByteView data )
    {
      _log.Debug( "LoginReply({0}, {1}, {2})", localTime, serverTime, data );
      var deltaTrans = DateTime.UtcNow - localTime;
      // localTime is treated as the client's send time, and half the round trip is subtracted so
      // the offset reflects the moment the server replied. Example: sent at 12:00:00.0, reply
      // handled at 12:00:00.4, serverTime 12:00:05.2. This gives 5.2 s minus 0.2 s = 5.0 s, taking
      // Div(2) as halving the 0.4 s.
      Mediator.ServerDelta = serverTime - localTime - deltaTrans.Div( 2 );
      // ServerDelta must be set first because MakeUser converts time fields through ServerToLocal.
      Mediator.User = MakeUser( data );
      if ( Entered != null )
        Entered();
      if ( UserUpdated != null )
        UserUpdated();
    }

    /// <summary>
    /// Replaces the whole User object rather than patching it, so anyone holding the previous User
    /// keeps the old object. Only UserUpdated is raised here, not Entered.
    /// </summary>
    void IUserEvents.UpdateUser( ByteView data )
    {
      Mediator.User = MakeUser( data );
      if ( UserUpdated != null )
        UserUpdated();
    }

    void IUserEvents.RequestForFriendsInGameReply( int[] friendIds, GameScene[] sceneNames , bool[] isInPrivateRooms)
    {
      if ( OnFriendsInGame != null )
        OnFriendsInGame( friendIds, sceneNames, isInPrivateRooms );
    }

    void IUserEvents.AchieveLevel( AchieveId id, int level )
    {
      // LevelAdded is recorded on the local achievements before listeners are told.
      User.Achieves.LevelAdded();
      if ( OnAchieveLevel != null )
        OnAchieveLevel( id, level );
    }

    /// <summary>
    /// Builds a fresh item of the kind given by id and overwrites any item already stored under
    /// that id.
    /// </summary>
    void IUserEvents.ConfigItem( ConfigItemId id, ByteView view )
    {
      var configItem = Config.Create( id, LogFactory, _ioProvider );
      configItem.InitFromBinary( ThisThread.Reader( view ) );
      _config[id] = configItem;
      _log.Info( "New config item: {0}=>{1}", id, configItem );
    }

    void IUserEvents.Payment( Payment payment )
    {
      _log.Info( "Payment({0})", payment );
      // Both this event and PurchaseProcessed increment PurchasesMade locally.
      User.Wallet.AddPayment( payment );
      User.Journal.Inc( UserJournalCounter.PurchasesMade );
      if ( Payment != null )
        Payment( payment );
    }

    void IUserEvents.IncJournalCounter( UserJournalCounter id, int value )
    {
      // Increments by one only while the local counter is below the server's value, so each event
      // closes a gap by one step. For example, local 3 with value 5 becomes 4. Events arriving
      // before any User is loaded are ignored.
      if ( User != null && User.Journal.Counter( id ) < value )
          User.Journal.Inc(id);      
    }

    void IUserEvents.PurchaseProcessed( string order )
    {
      if ( PurchaseProcessed != null )
        PurchaseProcessed( order );
      User.Journal.Inc( UserJournalCounter.PurchasesMade );
    }
    #endregion
    public Config Config { get { return _config; } }
    internal IUser Server { get; private set; }

    public bool IsRequestingAchieves()
    {
      return _requestAchievesCallback != null;
    }

    /// <summary>
    /// Only one request may be outstanding. A second call while waiting is logged and ignored, and
    /// its callback never runs.
    /// </summary>
    public void RequestAchieves( Action callback )
    {
      if ( IsRequestingAchieves() )
      {
        _log.Error( "Already waiting!" );
        return;
      }
      _requestAchievesCallback = callback;
      Server.RequestAchieves();
    }

    public void GiveAchieveReward( AchieveId id )
    {
      _log.Info( "Take Achieve {0} {1}", id, User.Achieves.GetLevel(id));
      User.Achieves.TakePrize( User, id );
      Server.GiveAchieveReward( id );
    }

    /// <summary>
    /// Hands out the pending reward at most once. The field is cleared before the reward is
    /// applied, so a second call returns null and applies nothing.
    /// </summary>
    public Reward? GiveNonReceivedReward()
    {
      var rew = _nonReceivedReward;
      _nonReceivedReward = null;
      if ( rew != null )
        User.GiveReward( rew.Value, false );
      return rew;
    }

    /// <summary>
    /// With doIt false, the result comes from the local User check and nothing is sent. With doIt
    /// true, the server is told only when the local call returned Ok; a failure is only logged.
    /// BuyRepair, BuyPremium, BuyNewShip, UpgradeShip and BuyShipSlot follow the same pattern.
    /// </summary>
    public OperationResult UpgradeAbility( ShipId shipId, AbilityId ability, bool buyForGold, bool doIt )
    {
      var result = User.UpgradeAbility( shipId, ability, buyForGold, doIt );
      if (doIt)
      {
        if ( result == OperationResult.Ok )
          Server.UpgradeAbility( shipId, ability, buyForGold );
        else
          _log.Error( "Upgrade ability failed {0}, {1}, {2}: {3}",shipId, ability, buyForGold, result );
      }
      return result;
    }
    
    public OperationResult BuyRepair( ShipId shipId, bool doIt)
    {
      // One timestamp feeds both the local repair and the server call, converted to server time
      // there, and ServerDelta is sent along. This way both sides work from the same moment.
      var now = DateTime.UtcNow;
      var result = User.BuyRepair( shipId, now, doIt );
      if (doIt)
      {
        if ( result == OperationResult.Ok )
          Server.BuyRepair( shipId, LocalToServer(now), Mediator.ServerDelta );
        else
          _log.Error( "Buy repair failed {0}: {1}",shipId, result);
      }
      return result;
    } 
    public OperationResult BuyPremium(PremiumOffer offerType, bool doIt)
    {
      var result = User.BuyPremium(offerType, doIt);
      if (doIt)
      {
        if ( result == OperationResult.Ok )
          Server.BuyPremium(offerType);
        else
          _log.Error( "Buy premium failed {0}: {1}",offerType, result);
      }
      return result;
    }

    public OperationResult BuyNewShip( ShipId shipId, bool buyForGold, bool doIt)
    {
      var result = User.BuyNewShip(shipId, buyForGold, doIt);
      if (doIt)
      {
        if ( result == OperationResult.Ok )
          Server.BuyNewShip( shipId, buyForGold );
        else
          _log.Error( "Buy new ship failed {0}, {1}: {2}",shipId, buyForGold, result);
      }
      return result;
    }
    
    public void GiveDailyBonus(int friends)
    {
      User.DailyBonus.Give( User, friends );
      // The day index sent is DaysReceived minus one, read after the local Give. For example, when
      // a third day has just been received, the index sent is 2.
      Server.GiveDailyBonus( 0, User.DailyBonus.DaysReceived() - 1, friends );
    }

    public void ChangeNick(string newNick)
    {
      // The server hears of the new nick only if the local User accepted it.
      if ( User.ChangeNick( newNick ) )
        Server.ChangeNick( newNick );
    }

    public bool ChangeWeaponType( WeaponType weaponType )
    {
      if ( User.ChangeWeaponType( weaponType ) )
      {
        Server.ChangeWeaponType( weaponType );
        return true;
      }
      return false;
    }

    public void ChangeCurrentShip( ShipId shipId )
    {
      // No local result is checked; both sides are changed unconditionally.
      User.ChangeCurrentShip( shipId );
      Server.ChangeCurrentShip( shipId );
    }

    public OperationResult UpgradeShip( ShipParameterType parameterType, ShipId shipId, bool buyForGold, bool doIt)
    {
      // Read before the local upgrade spends money, so the server receives the balance as it stood
      // before this upgrade.
      var oldMoney = User.Wallet[Currency.Money];
      var result = User.UpgradeShip(parameterType, shipId, buyForGold, doIt);
      if (doIt)
      {
        if ( result == OperationResult.Ok )
          Server.UpgradeShip( parameterType, shipId, buyForGold, oldMoney );
        else
          _log.Error( "Upgrade ship failed {0}, {1}, {2}: {3}", parameterType, shipId, buyForGold, result );
      }
      return result;
    }

    public bool ChangeAbilitiesOrder( ShipId shipId, AbilityId abil1, AbilityId abil2 )
    {
      var ship = User.Ships[shipId];
      // Returns false without contacting the server when the ship is absent or SwapOrder refuses
      // the swap.
      if ( ship != null && ship.Abilities.SwapOrder( abil1, abil2 ) )
      {
        Server.ChangeAbilitiesOrder( shipId, abil1, abil2 );
        return true;
      }
      return false;
    }
    
    public OperationResult BuyShipSlot( bool doIt )
    {
      var result = User.BuyNewSlot(doIt);
      if (doIt)
      {
        if ( result == OperationResult.Ok )
          Server.BuyShipSlot();
        else
          _log.Error( "Buy new slot failed: {0}", result );
      }
      return result;
    }

    public bool SellShip( ShipId shipId )
    {
      if (User.Ships.SellShip(User, shipId))
      {
        Server.SellShip(shipId);
        return true;
      }
      return false;
    }

    public void SetHotKey(ShipId shipId, int entryId, short key)
    {
      User.Ships[shipId].Abilities.SaveHotKey(entryId, key );
      Server.SaveHotKey(shipId, entryId, key);
    }

    public void CloseShop( TimeSpan duration, System.Collections.Generic.Dictionary<string, int> interest )
    {
    }

    public void ResetClient( string login )
    {
      // The local User is reset before the server request goes out.
      User.Reset();
      Server.ResetClient( login );
    }

    public void RewindTutorial()
    {
      var state = User.TutorialStage.PrevState();
      // When PrevState returns the same stage, there is nothing to rewind, so neither side
      // changes.
      if ( state != User.TutorialStage )
      {
        User.ForceSetTutorialStage( state );
        Server.RewindTutorial();
      }
    }
    public void DetailedTutorialStage( int stage, byte platform )
    {
      Server.DetailedTutorialStage( stage, platform );
    }

    public void CompleteTutorialStage( TutorialState newState )
    {
      // The server hears of a new stage only if the local User accepts it. The log shows the
      // rejected stage next to the current one.
      if ( User.UpdateTutorialStage( newState ) )
        Server.CompleteTutorialStage( newState );
      else
        _log.Error( "wrong tutorial stage! {0}<{1}", newState, User.TutorialStage );
    }

    public void GiveReward( RewardReason reason, int param = -1 )
    {
      _log.Info( "give reward {0} {1} {2}", reason, param, User.Journal.ReceivedOneTimeRewards );
      int result;
      // User.GiveReward returns 0 on success. Any other value is logged, and nothing is sent.
      if ( ( result = User.GiveReward( reason, param ) ) == 0 )
        Server.GiveReward( reason );
      else
        _log.Error( "can't give this reward {0}", result );
    }
    public void RequestForFriendsInGame( System.Collections.Generic.List<int> friendIds, Action<int[], GameScene[], bool[]> callback )
    {
      Server.RequestForFriendsInGame( friendIds.ToArray() );
    }

    /// <summary>
    /// Parses the payload as a sequence of blocks, each made of a one-byte tag, a four-byte size
    /// and then that many body bytes. Each body is handed to Serialization.ReadBlock through a
    /// sub-reader. An empty payload yields a new User with no blocks applied.
    /// </summary>
    private User MakeUser(ByteView data)
    {
      var reader = ThisThread.Reader( data );
      var userBlock = ThisThread.Reader();
      var user = new User(Mediator.LogFactory, Serialization, Mediator.Auth.User);

      if ( reader.Left > 0)
      {
        while ( reader.Left > 0 )
        {
          var tag = reader.ReadUInt8();
          var size = reader.ReadInt32();
          reader.InitSubReader( userBlock, size );
          _log.Debug( "User block: {0}, {1}", tag, userBlock );
          Serialization.ReadBlock( user, tag, userBlock );
          // Advances past the full declared size whatever ReadBlock consumed, so the next tag is
          // read from the right offset even after a partly read block.
          reader.Skip( size );
        }
      }
      // Expiry times arrive in server time and are shifted here, so they can be compared with
      // local clock values such as DateTime.UtcNow.
      user.PremiumEnd = ServerToLocal(user.PremiumEnd);
      user.Chat.MuteEnd = ServerToLocal(user.Chat.MuteEnd);
      foreach ( var ship in user.Ships )
        ship.RepairTime = ServerToLocal( ship.RepairTime );

      return user;
    }

    public void UserErr( string condition, string stackTrace )
    {
      Server.UserErr(condition, stackTrace);
    }

    public void Fps( int averageFps, int platform )
    {
      Server.Fps(averageFps,platform);
    }
  }
}
