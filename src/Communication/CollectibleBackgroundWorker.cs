/*
 * A BackgroundWorker subclass that records a weak reference to each instance it constructs in one
 * shared static list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MixConfigurator.Communication
{
    public class CollectibleBackgroundWorker : BackgroundWorker
    {
        public CollectibleBackgroundWorker()
            : base()
        {
            instances.Add(new WeakReference(this));
        }

        public static List<WeakReference> instances = new List<WeakReference>();
    }
}
