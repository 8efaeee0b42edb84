/*
 * Serializable data contract holding extra product details for a family: page and image links,
 * plus lists of system names and media strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrilin.Shared.DataContract.RevitPlugin
{
    [DataContract]
    public class FamilyAdditionalData
    {
        [DataMember]
        public Uri ProductDetailUrl { get; set; }

        [DataMember]
        public Uri ProductImageUrl { get; set; }

        /// <summary>
        /// Neither list is initialized here, so both stay null until assigned.
        /// </summary>
        [DataMember]
        public List<String> SystemNames { get; set; }

        [DataMember]
        public List<String> Media { get; set; }

    }
}
