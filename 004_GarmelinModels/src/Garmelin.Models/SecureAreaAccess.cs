/*
 * Pairs a secure area with an access level. The comparer treats two pairs as equal when both parts
 * match, so pairs can be deduplicated by value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Garmelin.Models
{
    public class SecureAreaAccess
    {
        public SecureArea SecureArea { get; set; }
        public AccessLevel AccessLevel { get; set; }
        public SecureAreaAccess(SecureArea area, AccessLevel level)
        {
            this.SecureArea = area;
            this.AccessLevel = level;
        }

        public SecureAreaAccess()
        {
        }
    }

    public class SecureAreaAccessComparer : IEqualityComparer<SecureAreaAccess>
    {
        #region IEqualityComparer implementation

        /// <summary>
        /// Both arguments must be non-null.
        /// </summary>
        public bool Equals(SecureAreaAccess x, SecureAreaAccess y)
        {
            return ((x.SecureArea == y.SecureArea) && (x.AccessLevel == y.AccessLevel));
        }

        public int GetHashCode([DisallowNull] SecureAreaAccess obj)
        {
            // Hashes the level and area names joined together. Equal pairs produce equal text and
            // therefore equal hashes, which keeps the hash consistent with Equals.
            var accessString = obj.AccessLevel.ToString() + obj.SecureArea.ToString();

            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(accessString);
        }

        #endregion
    }
}
