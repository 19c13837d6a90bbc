/*
 * Adds a preview pane to a typed result list. Subclasses turn a list item into PreviewInfo, and
 * each highlight change in the list helper recomputes Preview from the highlighted row. After
 * items are fixed, the preview is cleared so it no longer shows a row that was just processed.
 */
using AppKit;
using Engine.Mac;
using Util;

namespace Model.Boost
{
    public abstract class BoostPreviewResultViewModel<T> : BaseTypedListResultViewModel<T>, IPreviewResultListProvider where T : BaseListItem
    {
        public abstract PreviewInfo LoadPreview (T item);

        PreviewInfo preview;
        public PreviewInfo Preview
        {
            get => preview;
            set
            {
                if (preview != value)
                {
                    preview = value;
                    OnPropertyChanged("Preview");
                }
            }
        }

        public BoostPreviewResultViewModel(ScanItemViewModel parentViewModel) : base(parentViewModel)
        {
            Initialize();
        }

        void Initialize()
        {
            StyledHelper.HighlightChanged += (sender, e) => Preview = LoadPreview(e);
        }

        protected override void OnFixedItems()
        {
            base.OnFixedItems();
            Preview = null;
        }

    }
}
