using System;

namespace VirtualFileSystem.Cache
{
    /// <summary>
    /// Non generic base class for CacheReference
    /// </summary>
    internal abstract class CacheReference
    {
        protected DateTime lastAccess;

        protected CacheReference()
        {
            // LastAccess is only refreshed when Target is read or set, not by IsAlive.
            lastAccess = DateTime.Now;
        }
        
        public DateTime LastAccess
        {
            get { return lastAccess; }
        }
        
        /// <summary>
        /// Is this object still alive (not garbage collected)?
        /// </summary>
        public abstract bool IsAlive { get; }
       
        public abstract bool AllowCollection { get; set; }       
    }
    
    /// <summary>
    /// A cacheable, type safe reference to an object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class CacheReference<T> : CacheReference
         where T : class
    {
        private WeakReference weakReference;
        private T strongReference;

        /// <summary>
        /// The default is weak storage, so a cached object survives only while something else still
        /// holds it.
        /// </summary>
        public CacheReference(T target)
            : this(target, true)
        { }

        /// <summary>
        /// If you specify true, then a WeakReference is used for storage
        /// If you specify false, then a StrongReference is used for storage
        /// </summary>
        /// <param name="target">The object to cache</param>
        /// <param name="allowGarbageCollection">If false, then no garbage collect can occur on the object.</param>
        public CacheReference(T target, bool allowGarbageCollection)
        {
            if (allowGarbageCollection)
            {
                weakReference = new WeakReference(target);
            }
            else
            {
                strongReference = target;
            }
        }

        public T Target
        {
            get
            {
                // The lock keeps a reader from seeing the weak reference being swapped for a
                // strong one or back.
                lock (this)
                {
                    lastAccess = DateTime.Now;
                    if (strongReference != null)
                    {
                        return strongReference; //return strong reference
                    }

                    if (weakReference == null)
                    {
                        // Reached once a collected target has set weakReference to null; later
                        // reads throw instead of returning null again.
                        throw new InvalidOperationException("Unable to return Target when it has been collected");
                    }

                    if (weakReference.IsAlive)
                    {
                        return (T)weakReference.Target; //return weak reference
                    }
                    weakReference = null;
                    return null;
                }
            }
            set
            {
                lastAccess = DateTime.Now;
                // Keeps exactly one of the two references set; assigning null leaves both empty,
                // so the entry reads as dead.
                weakReference = null; //only one can be allocated at a time
                strongReference = value;
            }
        }

        public override bool IsAlive
        {
            get
            {
                lock (this)
                {
                    if (strongReference != null) //check for strong reference
                    {
                        return true;
                    }

                    if (weakReference == null)
                        return false;

                    return weakReference.IsAlive; //if weak reference exists, check it.
                }
            }
        }

        public override bool AllowCollection
        {
            get
            {
                // Storing a null target in strong mode also reads as collectable.
                return (strongReference == null);
            }
            set
            {
                lock (this)
                {
                    // Throws when the target is gone, so callers check IsAlive first, as
                    // CacheManager does.
                    if (!IsAlive)
                        throw new InvalidOperationException("Unable to make the object collectable - it has already been collected by the garbage collector.");

                    if (value) //if we allow collection
                    {
                        if (weakReference == null)
                        {
                            // Swapping to a weak reference lets the collector reclaim the object
                            // once no one else holds it.
                            weakReference = new WeakReference(strongReference);
                            strongReference = null;
                        }
                    }
                    else //dont allow collection anymore
                    {
                        if (strongReference == null)
                        {
                            // Reclaims a strong hold; the IsAlive check just above makes the
                            // target present at this point.
                            strongReference = (T)weakReference.Target;
                        }
                    }
                }
            }
        }
    }
}
