// Stands in for Foundation's notification centre: observers by name (and sender), called on the
// posting thread, as Cocoa does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    public partial class NSNotification : NSObject
    {
        public NSNotification(string name, NSObject obj = null, NSDictionary userInfo = null) { Name = name; Object = obj; UserInfo = userInfo; }
        public static NSNotification FromName(string name, NSObject obj = null, NSDictionary userInfo = null) => new NSNotification(name, obj, userInfo);
        public string Name { get; }
        public NSObject Object { get; }
        public NSDictionary UserInfo { get; }
    }

    public partial class NSNotificationCenter : NSObject
    {
        readonly List<Observer> _observers = new List<Observer>();
        public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

        /// <summary>Calls <paramref name="notify"/> for each notification of that name (any name when null) posted by <paramref name="fromObject"/> (anyone when null).</summary>
        public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject = null)
        {
            var observer = new Observer(this, aName, notify, fromObject);
            lock (_observers) _observers.Add(observer);
            return observer;
        }

        public void RemoveObserver(NSObject observer) { lock (_observers) _observers.Remove(observer as Observer); }

        public void PostNotification(NSNotification notification)
        {
            Observer[] matching;
            lock (_observers) matching = _observers.Where(o => (o.Name == null || o.Name == notification.Name) && (o.FromObject == null || o.FromObject == notification.Object)).ToArray();
            foreach (var observer in matching) observer.Notify(notification);
        }

        public void PostNotificationName(string aName, NSObject anObject, NSDictionary aUserInfo = null) => PostNotification(new NSNotification(aName, anObject, aUserInfo));

        sealed class Observer : NSObject
        {
            readonly NSNotificationCenter _center;
            public readonly string Name;
            public readonly Action<NSNotification> Notify;
            public readonly NSObject FromObject;
            public Observer(NSNotificationCenter center, string name, Action<NSNotification> notify, NSObject fromObject) { _center = center; Name = name; Notify = notify; FromObject = fromObject; }
            protected override void Dispose(bool disposing) => _center.RemoveObserver(this);
        }
    }
}
