/*
 * Feeds wave view models to an NSCollectionView, which it attaches itself to on construction, as
 * one section of items.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Playable.Application.Waves;
using Playable.Mac.Views.Waves;

namespace Playable.Mac
{
    public class WaveCollectionViewDataSource : NSCollectionViewDataSource
    {
        public WaveCollectionViewDataSource(NSCollectionView parent)
        {
            // Setting this here means the caller only needs to construct the object.
            parent.DataSource = this;
        }

        public IWavesViewModel WavesViewModel { get; set; }

        public override nint GetNumberOfSections(NSCollectionView collectionView)
        {
            return 1;
        }

        public override nint GetNumberofItems(NSCollectionView collectionView, nint section)
        {
            // With no view model assigned the view shows zero items instead of failing.
            return WavesViewModel?.WaveViewModels.Length ?? 0;
        }

        public override NSCollectionViewItem GetItem(NSCollectionView collectionView, NSIndexPath indexPath)
        {
            var item = collectionView.MakeItem("WaveItem", indexPath) as WaveCollectionViewItem;
            // There is only one section, so the item index maps straight to a position in
            // WaveViewModels.
            item.WaveViewModel = WavesViewModel.WaveViewModels.ElementAt((int)indexPath.Item);
            return item;
        }
    }

}
