/*
 * Tracks, separately for each thread, a stack of keys: Enter pushes a key and returns a Context,
 * and disposing that Context leaves it again. Contains walks the stack so code can ask whether a
 * key is already active further up, for instance to detect re-entry. Contexts link through _next
 * and are pooled for reuse after they are left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Nexus
{
    public class CallStack<TKey> where TKey:class
    {
        public class Context:IDisposable
        {
            Context _next;
            TKey _key;

            public void Dispose()
            {
                CallStack<TKey>.Leave(this);
            }

            internal Context Next(){return _next;}
            internal TKey Key(){return _key;}

            internal void Init(TKey key)
            {
                _next=CallStack<TKey>._top;
                _key=key;
                CallStack<TKey>._top=this;
            }
        }

        /// <summary>
        /// ThreadStatic fields get no per-thread initializer, so _pool is created lazily on each
        /// thread.
        /// </summary>
        [ThreadStatic]
        static Context _top;
        [ThreadStatic]
        static List<Context> _pool;

        public static void Leave(Context context)
        {
            // Only the current top context is popped and pooled; disposing any other context
            // changes nothing.
            if(_top==context)
            {
                _top=context.Next();
                if(_pool==null)
                    _pool=new List<Context>();
                _pool.Add(context);
            }
        }

        public static Context Enter(TKey key)
        {
            if(_pool==null)
                _pool=new List<Context>();

            Context ret;
            if(_pool.Count==0)
            {
                ret=new Context();
            }
            else
            {
                // A pooled context is reused from the end of the list, and Init relinks it on top.
                ret=_pool.Last();
                _pool.RemoveAt(_pool.Count-1);
            }
            ret.Init(key);
            return ret;
        }

        public static bool Contains(TKey key)
        {
            for(var cur=_top;cur!=null;cur=cur.Next())
            {
                // With TKey constrained only to class, == is reference equality, so only the same
                // key object matches.
                if(cur.Key()==key)
                    return true;
            }
            return false;
        }
    }
}
