/*
 * Fills a diagnostic dialog with statistics about a message cache and where the visible rows,
 * selection, focus and anchor sit within it. update_cache_stats reads the radix from the Dec/Hex
 * radio buttons and writes the cache count and edge distances. It then asks
 * compute_interesting_cache_item_range for the span of messages worth keeping. That helper starts
 * from the visible rows and widens the span through expand_range_by, where a null end means the
 * span runs past the cached data on that side.
 */
using System;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    partial class debug_cache_stats : Form
    {
        public debug_cache_stats()
        {
            InitializeComponent();
        }

        public void update_cache_stats(MessageCache loadedEntries, SelectionTracker selectedItems, int iNumVisibleRows, LogMessage firstVisibleMsg, LogMessage focusedMsg, LogMessage anchoredMsg)
        {
            // "d" or "x" is passed to int.ToString, so every number on the dialog follows the
            // radio choice; hex output is lowercase, e.g. 255 shows as "ff".
            string radix = radioDec.Checked ? "d" : "x";
            labelTotalItems.Text = loadedEntries.Count.ToString(radix);

            if (loadedEntries.Count == 0) {
                // Nothing in the cache, so all distances are unknown
                labelFirstItem.Text = "(null)";
                labelLastItem.Text = "(null)";
                labelFirstInteresting.Text = "(null)";
                labelLastInteresting.Text = "(null)";
            } else {
                // Display cache bottom and top distances for diagnostics
                labelFirstItem.Text = loadedEntries.distance(firstVisibleMsg, loadedEntries.front()).ToString(radix);
                int first_visible_idx = loadedEntries.IndexOf(firstVisibleMsg);
                // The last visible row is clamped to the final cached entry: with 100 entries, the
                // first visible row at index 95 and 10 rows, Math.Min(105, 99) picks index 99.
                LogMessage last_visible_msg = loadedEntries[Math.Min(first_visible_idx + iNumVisibleRows, loadedEntries.Count - 1)];
                labelLastItem.Text = loadedEntries.distance(last_visible_msg, loadedEntries.back()).ToString(radix);

                // Compute the visible range of cache items to see which ones are interesting
                LogMessage interestingLo = null;
                LogMessage interestingHi = null;
                // A null end from the helper means a needed message lies outside the cache on that
                // side, which is shown as infinity rather than as a distance.
                compute_interesting_cache_item_range(loadedEntries, selectedItems, iNumVisibleRows, firstVisibleMsg, focusedMsg, anchoredMsg, out interestingLo, out interestingHi);
                if (interestingHi == null)
                    labelLastInteresting.Text = "infinity";
                else {
                    int interesting_hi_distance = loadedEntries.distance(firstVisibleMsg, interestingHi);
                    labelLastInteresting.Text = interesting_hi_distance.ToString(radix);
                }
                if (interestingLo == null)
                    labelFirstInteresting.Text = "-infinity";
                else {
                    int interesting_lo_distance = loadedEntries.distance(firstVisibleMsg, interestingLo);
                    labelFirstInteresting.Text = interesting_lo_distance.ToString(radix);
                }
            }
        }

        private void compute_interesting_cache_item_range(MessageCache loadedEntries, SelectionTracker selectedItems, int iNumVisibleRows, LogMessage firstVisibleMsg, LogMessage focusedMsg, LogMessage anchoredMsg, out LogMessage interestingLo, out LogMessage interestingHi)
        {
            interestingLo = null;
            interestingHi = null;

            // The visible range of items is the interesting "anchor"; anything found before or after that range will expand it
            interestingLo = firstVisibleMsg;
            // Same clamped last-visible lookup as in update_cache_stats, so the starting span
            // matches the distances shown there.
            interestingHi = loadedEntries[Math.Min(loadedEntries.IndexOf(firstVisibleMsg) + iNumVisibleRows, loadedEntries.Count - 1)];

            // If there are selected items, expand !=null lo/hi as necessary
            if (!selectedItems.is_empty()) {
                // Only the first and last selected entries widen the span; entries between them
                // are not examined.
                LogMessage selected_lo = selectedItems[0];
                LogMessage selected_hi = selectedItems[selectedItems.Count - 1];
                expand_range_by(loadedEntries, ref interestingLo, ref interestingHi, selected_lo);
                expand_range_by(loadedEntries, ref interestingLo, ref interestingHi, selected_hi);
            }

            // Focus and anchor are applied after the selection; once an end has become null it
            // stays null, because expand_range_by skips null ends.
            expand_range_by(loadedEntries, ref interestingLo, ref interestingHi, focusedMsg);
            expand_range_by(loadedEntries, ref interestingLo, ref interestingHi, anchoredMsg);
        }

        private void expand_range_by(MessageCache loadedEntries, ref LogMessage interestingLo, ref LogMessage interestingHi, LogMessage item)
        {
            if (item != null) {
                // When the item's timestamp compares before the current low end, the low end moves
                // to it if it is cached; otherwise the end becomes null, meaning unbounded.
                if (interestingLo != null && item.timestamp().compare(interestingLo.timestamp()) < 0) {
                    interestingLo = loadedEntries.ContainsKey(item) ? item : null;
                }
                if (interestingHi != null && item.timestamp().compare(interestingHi.timestamp()) > 0) {
                    interestingHi = loadedEntries.ContainsKey(item) ? item : null;
                }
            }
        }
    }
}
