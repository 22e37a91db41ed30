/*
 * Defines the byte and int enums used on the wire: client platforms, result codes for requests and
 * for admin calls, the kinds of objects, the channels of server-to-client messages, and message
 * types.
 */
namespace TorriRex.Common.Net
{

   /// <summary>
   /// A byte. The numbers are explicit with gaps, and Undefined is 0.
   /// </summary>
   public enum Platform : byte {
      Undefined,
      MailRu = 1,
      VK = 2,
      OK = 7,
      Android = 9,
   }

   /// <summary>
   /// A byte result code. Ok is 0, so a zeroed field reads as success.
   /// </summary>
   public enum StateCode : byte {
      Ok = 0,
      HitFailed = 1,
      BonusUnavailable = 2,
      InvalidParameter = 3,
      ItemDoesNotExists = 4,
      NotEnoughMoney = 5,
      MismatchData = 6,
      RoomNotFound = 7,
      UserNotFound = 8,
      NotImplement = 9,
      //Registration
      WrongPassword = 10,
      LoginInvalid = 11,
      LoginUnavailable = 12,
      PasswordInvalid = 13,
      MailInvalid = 14,
      MailUnavailable = 15,
      ConfirmationCodeInvalid = 16,
      ConfirmationCodeBlocked = 17,

      WrongLoginState = 18,//final state != expected state,
      ServerError = 19,
      UserAlreadyExist = 20,
      TimeExpired = 21,
      AlreadyPlaying = 22,
      RoomAtCapacity = 23,
      WrongClientState = 24,
      NoServersAvailable = 25,
      ShipNotFound = 26,
      CantSetWeapon = 27,
      RequestIsHandled = 28,
      LoginFailed = 29,
      Fail = 30,
      BotNotFound = 31,
      DataBroken = 32,
      /// <summary>
      /// Ok1 is a separate code, 33, and is not equal to Ok, 0.
      /// </summary>
      Ok1 = 33,
      ShipBroken = 34
   }


   /// <summary>
   /// Unlike StateCode, the default 0 here is UnknownCode and Ok is 3, so a zeroed field does not
   /// read as success.
   /// </summary>
   public enum ServerStateCode {
      UnknownCode = 0,
      //for admins
      InvalidParameters = 1,
      InternalServerError = 2,
      Ok = 3,
      Fail = 4,
      NotImplement = 5,
      NotEnoughMoney = 6,
      UserNotFound = 7,
      WrongReason = 8
   }

   public enum ObjectKind : int {
      User = 1,
      Room = 2,
      Chat = 3
   }

   /// <summary>
   /// The numbers are explicit and 2 and 5 are unused, so the values must be kept as they are.
   /// </summary>
   public enum S2CCode : int {
      Ping = 0,
      Bug = 1,
      Battle = 3,
      Room = 4,
      User = 6,
      Chat = 7,
      Informer = 8,
      Authentication = 9,
   }

   public enum MessageType : int {
      ChatMessage = 0,
   }
}
