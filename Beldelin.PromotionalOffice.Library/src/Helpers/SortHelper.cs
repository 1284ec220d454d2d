/*
 * Returns a new long-to-Quantity dictionary whose entries were inserted in ascending order of
 * value. SortByValue copies the pairs into an ArrayList and calls DoSort until a pass makes no
 * swap. It then adds the pairs to a new dictionary in that order. An empty source yields an empty
 * dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    public static class SortHelper
    {

        public static Dictionary<long, Quantity> SortByValue(Dictionary<long, Quantity> source)
        {
            var list = new ArrayList();
            foreach (var k in source)
            {
                list.Add(k);
            }

            // The loop body is empty; the condition does all the work.
            while (DoSort(list))
            {}


            
            var result = new Dictionary<long, Quantity>();
            foreach (KeyValuePair<long, Quantity> lkp in list)
            {
                result.Add(lkp.Key, lkp.Value);
            }
            return result;

        }

        private static bool DoSort(ArrayList list)
        {
            var somethingSwapped = false;
            // For each x, list[x] is compared with every later element and swapped whenever it is
            // greater, so position x ends with the smallest remaining value. E.g. [3,1,2]: x=0
            // swaps 3 and 1, giving [1,3,2]; x=1 swaps 3 and 2, giving [1,2,3]; the next pass
            // swaps nothing and returns false.
            for (var x = 0; x <= list.Count - 2; x++)
            {
                for (var i = x; i <= list.Count - 1; i++)
                {
                    var keyPair1 = (KeyValuePair<long, Quantity>)list[x];
                    var keyPair2 = (KeyValuePair<long, Quantity>)list[i];
                    if (keyPair1.Value > keyPair2.Value)
                    {
                        list[x] = keyPair2;
                        list[i] = keyPair1;
                        somethingSwapped = true;
                    }
                }
            }
            return somethingSwapped;
        }
    }
}
