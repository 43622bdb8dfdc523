/*
 * Sets, reads and removes named properties on a message from an in-memory test mailbox through
 * MAPIHelper. It checks that a set value is also visible through the item's PropertyAccessor under
 * the matching header name. A last test checks where OpenAttach falls in IMessage's COM slot
 * layout.
 */
using System.Runtime.InteropServices;
using OutlookStandIn;
using VMOLibrary.MAPIHelper;
using Xunit;

namespace VMO.Tests
{
    /// <summary>MAPIHelper's named properties, through VmoLib's MAPI functions on an item's MAPIOBJECT.</summary>
    public class MapiTests
    {
        public MapiTests()
        {
            TestEnvironment.Ensure();
        }

        [Fact]
        public void NamedPropertySetGetRemoveRoundTripsThroughVmoLib()
        {
            var mailbox = new TestMailbox("Work|IMAP|mail.example.com|jdoe|jdoe@example.com\n");
            // X-Existing is given as a header, so the test can show that a property present before
            // any Set also reads back.
            mailbox.AddMessage("Inbox", "m1", "Subject: hello\nFrom: A <a@example.com>\nTo: jdoe@example.com\nX-Existing: kept");
            var item = TestMailbox.Inbox(mailbox.Load(), 1);

            MAPIHelper.SetMAPINamedProp(item, "X-Test-Flag", "on");

            Assert.Equal("on", MAPIHelper.GetMAPINamedProp(item, "X-Test-Flag"));
            // The value also shows through PropertyAccessor under PropertyStore.HeaderName of the
            // same name.
            Assert.Equal("on", item.PropertyAccessor.GetProperty(PropertyStore.HeaderName("X-Test-Flag")));
            Assert.Equal("kept", MAPIHelper.GetMAPINamedProp(item, "X-Existing"));

            MAPIHelper.RemoveMAPINamedProp(item.MAPIOBJECT, "X-Test-Flag");

            // After removal the getter returns an empty string, not null.
            Assert.Equal("", MAPIHelper.GetMAPINamedProp(item, "X-Test-Flag"));
        }

        [Fact]
        public void LongValueNeedsTheSecondBiggerBuffer()
        {
            var mailbox = new TestMailbox("Work|IMAP|mail.example.com|jdoe|jdoe@example.com\n");
            mailbox.AddMessage("Inbox", "m1", "Subject: long");
            var item = TestMailbox.Inbox(mailbox.Load(), 1);
            // A 3000-character value must come back whole, with nothing cut off.
            string value = new string('v', 3000);

            MAPIHelper.SetMAPINamedProp(item, "X-Long", value);

            Assert.Equal(value, MAPIHelper.GetMAPINamedProp(item, "X-Long"));
        }

        [Fact]
        public void MessageSlotsFollowIUnknownAndIMAPIProp()
        {
            // VmoLib calls an IMessage by MAPI's slots: IUnknown's 3, IMAPIProp's 11, then IMessage's own.
            Assert.Equal(3 + 11 + 1, Marshal.GetComSlotForMethodInfo(typeof(IMessage).GetMethod("OpenAttach")));
        }
    }
}
