using System;

namespace LanlaRo
{
    internal class WeakDelegate
    {
        readonly Type _delegateType;   // The type of delegate to create when restoring a strong reference to the delegate
        readonly string _methodName;   // The name of the callback method
        readonly WeakReference _subscriber; // Weak reference to the instance that listens to the event

        public WeakDelegate(Delegate targetMethod)
        {
            _subscriber = new WeakReference(targetMethod.Target);
            _methodName = targetMethod.Method.Name;
            _delegateType = targetMethod.GetType();
        }

        public bool IsAlive
        {
            get { return _subscriber != null && _subscriber.IsAlive; }
        }

        public Delegate GetDelegate()
        {
            // Restore a reference to the delegate (creates a new delegate instance targeting the target object and callback method)
            return IsAlive ? Delegate.CreateDelegate(_delegateType, _subscriber.Target, _methodName) : null;
        }
    }
}
