/*
 * An entity for a named, typed document with an optional document date and expiry date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Garmelin.Models
{
    public class RapsDocument : BaseEntity
	{
        public string Name { get; set; }
		public string Type { get; set; }
        public DateTime? DocDate { get; set; }
		public DateTime? ExpireDate { get; set; }

        public RapsDocument() { }
	}
}
