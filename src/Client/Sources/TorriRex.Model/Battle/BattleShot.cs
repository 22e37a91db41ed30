/*
 * Base for a projectile or area effect fired by a battle object. Tick advances the shot in fixed
 * TickLen steps, up to PredictionTime ahead of now, calling the subclass DoTick each step until
 * the shot is destroyed. Boom gathers hits on the initiator and on every hittable object within
 * BoomRadius and hands them to the master as one explosion.
 */
using System;
using System.Collections.Generic;
using Common.Nexus;
using TorriRex.Model.Config;

namespace TorriRex.Model.Battle
{
  public abstract class BattleShot
  {
    protected readonly BattleObject Master;
    protected readonly int Id;
    protected readonly AbilityId AbilityId;
    protected DateTime LastTime;
    protected readonly ObjectId Target;
    private bool _destroyed;
    protected float BoomRadius;

    protected abstract TimeSpan PredictionTime { get; }
    protected abstract void DoTick(bool model);

    protected BattleShot(BattleObject master, ShotInfo info)
    {
      Master = master;
      Id = info.Id;
      AbilityId = info.AbilityId;
      Target = info.Target;
      LastTime = info.Time;
      _destroyed = false;
    }

    protected Battle Battle
    {
      get { return Master.Battle; }
    }

    public virtual void Tick(bool model, DateTime now)
    {
      // LastTime catches up in whole ticks. A shot that falls behind runs several DoTick steps in
      // a single call, and it stops as soon as Boom destroys it.
      while (LastTime <= now + PredictionTime && !_destroyed)
      {
        LastTime += Model.Battle.Battle.TickLen;
        DoTick(model);
      }
    }

    internal DelayedHit? MakeHit(BattleObject victim)
    {
      var hit = new HitInfo
      {
        AbilityId = AbilityId,
        Actor = Master.Id,
        Victim = victim.Id,
        Damage = new Damage { Type = (AbilityId == AbilityId.None) ? DamageType.Rocket : DamageType.Effect },
        ShootId = Id
      };

      // A hit is produced only if the master's PrepareHit accepts it at the shot's current
      // LastTime.
      if (Master.PrepareHit(ref hit, LastTime, victim))
      {
        return new DelayedHit
        {
          Actor = Master,
          Victim = victim,
          Hit = hit
        };
      }

      return null;
    }

    protected abstract bool Hits(BattleObject obj, float radius);

    protected void Boom(BattleObject initiator, bool destroy)
    {
      if (Master != null)
      {
        var hits = new List<DelayedHit>();
        // The object that triggered the explosion is hit even when Hits says it lies outside the
        // radius, and the loop skips it so it is not hit twice.
        if (initiator != null) hits.AddIfNonNull(MakeHit(initiator));

        foreach (var obj in Battle.Objects)
          if (obj != initiator && Hittable(obj) && Hits(obj, BoomRadius))
          {
            hits.AddIfNonNull(MakeHit(obj));
          }

        // The shot's id is passed only when the explosion destroys the shot; otherwise 0 is sent.
        Master.Explosion(destroy ? Id : 0, initiator != null ? initiator.Id : ObjectId.None, LastTime, hits);
        _destroyed |= destroy;
      }
    }

    protected bool Hittable(BattleObject obj)
    {
      // Excludes dead objects, the master itself and anything the master owns, such as its towers.
      return obj.Alive && obj != Master && obj.MasterId != Master.Id;
    }
  }
}
