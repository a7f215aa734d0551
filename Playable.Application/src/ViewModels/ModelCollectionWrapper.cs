using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Playable.Application.ViewModels {
    /// <summary>
    /// Keeps an observable collection of wrappers matching a model collection, one wrapper per
    /// model, and updates it from change notifications. Models are used as dictionary keys, so
    /// duplicate models throw.
    /// </summary>
    public class ModelCollectionWrapper<TModel, TWrapper> {
        private readonly Func<TModel, TWrapper> _wrap;
        private readonly Dictionary<TModel, TWrapper> _modelWrappers;
        private readonly ObservableCollection<TModel> _modelCollection;

        public ModelCollectionWrapper(ObservableCollection<TModel> modelCollection, Func<TModel, TWrapper> wrap) {
            _modelCollection = modelCollection;
            _modelWrappers = new Dictionary<TModel, TWrapper>();

            // Every wrap is recorded so the wrapper can later be found and removed by its model.
            _wrap = model => {
                var wrapped = wrap(model);
                _modelWrappers.Add(model, wrapped);
                return wrapped;
            };

            // Subscribes before the initial copy is made, and the subscription is never removed.
            modelCollection.CollectionChanged += OnModelCollectionChanged;

            var wrappedModels = modelCollection.Select(_wrap);
            WrappedCollection = new ObservableCollection<TWrapper>(wrappedModels);
        }

        public ObservableCollection<TWrapper> WrappedCollection { get; }

        private void OnModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {

            // Each side is normalised to an empty array so the set operations below never see
            // null.
            var oldItems = e.OldItems == null ?
                System.Array.Empty<TModel>() :
                e.OldItems.Cast<TModel>().ToArray();

            var newItems = e.NewItems == null ?
                System.Array.Empty<TModel>() :
                e.NewItems.Cast<TModel>().ToArray();

            // A Reset (as from Clear) carries no items, so every wrapped model is taken as old and
            // every model now in the collection as new.
            if (e.Action == NotifyCollectionChangedAction.Reset) {
                oldItems = _modelWrappers.Keys.ToArray();
                newItems = _modelCollection.ToArray();
            }

            // Items that appear on both sides, as in a Move or a Replace with the same item, keep
            // their wrapper.
            var common = oldItems.Intersect(newItems);
            var removed = oldItems.Except(common);
            var added = newItems.Except(common);
            // Removes before inserting, so the indices taken from the already-changed model
            // collection match the wrapped collection.
            RemoveWrappers(removed);
            InsertWrappers(added);

            // A Move puts the model's wrapper at the model's new index, unless it is there already
            // (TrackViewModelCollection.Move moves the wrappers first).
            if (e.Action == NotifyCollectionChangedAction.Move) {
                var index = WrappedCollection.IndexOf(_modelWrappers[newItems[0]]);
                if (index != e.NewStartingIndex) {
                    WrappedCollection.Move(index, e.NewStartingIndex);
                }
            }
        }

        private void AddWrappers(IEnumerable<TModel> items) {
            foreach (var item in items) {
                WrappedCollection.Add(_wrap(item));
            }
        }

        private void InsertWrappers(IEnumerable<TModel> items) {
            foreach (var item in items) {
                var wrapped = _wrap(item);
                // The index is the model's current position. Inserting several items in collection
                // order keeps the two lists aligned.
                var index = _modelCollection.IndexOf(item);
                WrappedCollection.Insert(index, wrapped);
            }
        }

        private void RemoveWrappers(IEnumerable<TModel> items) {
            foreach (var item in items) {
                WrappedCollection.Remove(_modelWrappers[item]);
                _modelWrappers.Remove(item);
            }
        }
    }
}
