/*
 * Exercises the IPTC record type and its collection: building records from text or bytes, the
 * string view of the data field, the ordering that sorting and CompareTo use, and the refusal of
 * bad input. Records are built directly, so no image or file is involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class IptcTests
    {
        [Fact]
        public void RecordsRoundTripTextAndBytesAndSort()
        {
            ImageXIptcData caption = new ImageXIptcData(2, 120, 2, "A caption");
            ImageXIptcData urgency = new ImageXIptcData(2, 10, 1, new byte[] { 5 });
            ImageXIptcData version = new ImageXIptcData(1, 0, 1, new byte[] { 0, 4 });

            Assert.Equal("A caption", caption.DataFieldString);
            Assert.Equal(9, caption.DataSetLength);
            Assert.Equal("0 4", version.DataFieldString);

            ImageXIptcCollection collection = new ImageXIptcCollection { caption, urgency, version };
            // An identity key makes OrderBy use the records' own comparison. The expected order is
            // urgency (1 byte), then version (2 bytes), then caption (9 bytes), which matches
            // length-first ordering.
            List<ImageXIptcData> sorted = collection.OrderBy(d => d).ToList();
            Assert.Equal(new[] { urgency, version, caption }, sorted);
            Assert.Equal(3, new ImageXIptcCollection(collection).Count);
        }

        [Fact]
        public void CompareToOrdersByLengthRecordDataSetTypeThenBytes()
        {
            // The one-byte record sorts first even though its record number and byte are both
            // larger, so length is compared before anything else.
            Assert.True(new ImageXIptcData(1, 0, 1, new byte[] { 9 }).CompareTo(new ImageXIptcData(2, 0, 1, new byte[] { 1, 1 })) < 0);
            Assert.True(new ImageXIptcData(2, 5, 1, new byte[] { 1 }).CompareTo(new ImageXIptcData(1, 9, 1, new byte[] { 1 })) > 0);
            Assert.True(new ImageXIptcData(2, 5, 1, new byte[] { 1, 2 }).CompareTo(new ImageXIptcData(2, 5, 1, new byte[] { 1, 3 })) < 0);
            Assert.Equal(0, new ImageXIptcData(2, 5, 1, new byte[] { 7 }).CompareTo(new ImageXIptcData(2, 5, 1, new byte[] { 7 })));
            Assert.Equal(1, new ImageXIptcData(2, 5, 1, new byte[] { 7 }).CompareTo(null));
            Assert.Throws<ArgumentException>(() => new ImageXIptcData(2, 5, 1, new byte[] { 7 }).CompareTo("x"));
        }

        [Fact]
        public void BadDataIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => new ImageXIptcData(2, 5, 2, (string)null));
            ImageXException e = Assert.Throws<ImageXException>(() => new ImageXIptcData(2, 5, 1, 4, 12));
            Assert.Equal(Result.ErrorInternalFailure, e.Result);
            // A non-ASCII character comes back as "?" in the string view, so only characters the
            // text encoding can hold survive the round trip.
            Assert.Equal("?", new ImageXIptcData(2, 5, 2, "\u00e9").DataFieldString);
        }
    }
}
