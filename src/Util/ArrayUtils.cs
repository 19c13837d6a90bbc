/*
 * Extension methods that copy the elements of a Foundation NSArray, each read as T, into a managed
 * array or a List, in index order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace Util {
    public static class ArrayUtils {
		
        public static T[] ToArray<T>(this NSArray array) where T : NSObject {
            var len = (int)array.Count;
            var result = new T[len];
			for(nuint i = 0; i < array.Count; i++) {
                result[i] = array.GetItem<T>(i);
			}

            return result;
		}

        /// <summary>
        /// Builds the full array first and then copies it into a new List.
        /// </summary>
        public static List<T> ToList<T>(this NSArray array) where T : NSObject {
            return array.ToArray<T>().ToList();
		}
    }
}
