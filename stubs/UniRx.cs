// Stand-in for UniRx's ReactiveProperty, which no package registry here serves. Subject<T>, Unit
// and Subscribe(Action) come from System.Reactive. Serializable with its value only, so that
// BinaryFormatter saves PlayerData; Subscribe pushes the current value first, then each change.
using System;
using System.Collections.Generic;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T value;
        [NonSerialized]
        Subject<T> changes;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                    return;
                this.value = value;
                changes?.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return (changes ??= new Subject<T>()).Subscribe(observer);
        }
    }
}
