using System.Collections.Generic;
using CoreLib;
using Xunit;

namespace InfoBoard.Tests.CoreLib
{
    /// <summary>
    /// The contact model and the list helpers of Utils that the WPF program's contact pages use.
    /// </summary>
    public class ContactModelTests
    {
        [Fact]
        public void SkypeEntriesOfIMItemsAreMirroredIntoSkypeItems()
        {
            var contact = new ContactItem();
            var skype = new IMItem("alice.skype", (int)IMItem.TYPE_ENUM.OTHER, (int)IMItem.PROTOCOL_TYPE.SKYPE);
            var qq = new IMItem("12345", (int)IMItem.TYPE_ENUM.OTHER, (int)IMItem.PROTOCOL_TYPE.QQ);

            contact.IMItems.Add(skype);
            contact.IMItems.Add(qq);
            Assert.Equal(new[] { skype }, contact.SkypeItems);

            // Clearing the Skype view must remove the Skype entry from IMItems as well and leave
            // the QQ entry untouched.
            contact.SkypeItems.Clear();
            Assert.Equal(new[] { qq }, contact.IMItems);
        }

        [Fact]
        public void AddContactToListWithIndex_TagsKanaLatinAndOther()
        {
            var list = new List<ContactItem>();
            // The phonetic family name takes precedence over Name, so the tag is さ even though
            // Name is "x". Levels go kana 0, Latin 1, other 2.
            var kana = new ContactItem { Name = "x", FamilyNamePhonetic = "さとう" };
            var latin = new ContactItem { Name = "bob" };
            var digit = new ContactItem { Name = "7eleven" };

            Utils.AddContactToListWithIndex(list, kana);
            Utils.AddContactToListWithIndex(list, latin);
            Utils.AddContactToListWithIndex(list, digit);

            Assert.Equal(3, list.Count);
            Assert.Equal(("さ", 0), (kana.IndexTag, kana.IndexLevel));
            // Latin tags are upper-cased: "bob" gives "B".
            Assert.Equal(("B", 1), (latin.IndexTag, latin.IndexLevel));
            Assert.Equal(("#", 2), (digit.IndexTag, digit.IndexLevel));
        }

        [Fact]
        public void AddContactToListWithIndex_TagsAContactWithNoNameByItsGivenName()
        {
            var list = new List<ContactItem>();
            // With no Name, the tag falls back to GivenName. A contact with no names at all goes
            // under "#".
            var given = new ContactItem { GivenName = "alice" };
            var empty = new ContactItem();

            Utils.AddContactToListWithIndex(list, given);
            Utils.AddContactToListWithIndex(list, empty);

            Assert.Equal(2, list.Count);
            Assert.Equal(("A", 1), (given.IndexTag, given.IndexLevel));
            Assert.Equal(("#", 2), (empty.IndexTag, empty.IndexLevel));
        }

        [Fact]
        public void GetSeekIndex_FindsTheSectionOfATag()
        {
            Assert.Equal("は", ContactItem.GetSeekIndex("ぱ"));
            Assert.Equal("J", ContactItem.GetSeekIndex("K"));
            // Only upper-case letters have a section, so lower-case "k" seeks to "#".
            Assert.Equal("#", ContactItem.GetSeekIndex("k"));
        }

        [Fact]
        public void ContactValueEquals_ComparesNamesAndNumbers()
        {
            var a = new ContactItem { Name = "Bob" };
            var b = new ContactItem { Name = "Bob" };
            a.PhoneItems.Add(new PhoneItem("0312345678", (int)PhoneItem.TYPE_ENUM.MOBILE));
            b.PhoneItems.Add(new PhoneItem("0312345678", (int)PhoneItem.TYPE_ENUM.MOBILE));
            Assert.True(ContactItem.ContactValueEquals(a, b));

            // Changing only the phone type breaks equality, so the type is compared as well as the
            // number.
            b.PhoneItems[0].Type = (int)PhoneItem.TYPE_ENUM.HOME;
            Assert.False(ContactItem.ContactValueEquals(a, b));
        }
    }
}
