/*
 * Pins ConvertHTMLToText's output for small fragments: which text survives, what each tag turns
 * into, and when it throws. GetAllTags is checked once.
 */
using System;
using HtmlTools;
using NUnit.Framework;

namespace WirelessClient.Tests
{
    public class HtmlToTextTests
    {
        [Test]
        public void ConvertHTMLToText_DropsTextInFrontOfBody()
        {
            Assert.AreEqual("Text", HtmlToText.Instance.ConvertHTMLToText("<title>Head</title><body>Text</body>"));
        }

        [Test]
        public void ConvertHTMLToText_TurnsTagsIntoBulletsBreaksAndTabs()
        {
            // Each list item gets a "· " bullet, with CRLF between items and none after the last.
            Assert.AreEqual("· One\r\n· Two", HtmlToText.Instance.ConvertHTMLToText("<ul><li>One</li><li>Two</li></ul>"));
            // A break, a closing paragraph and a div with attributes each become CRLF, while bold
            // tags simply vanish.
            Assert.AreEqual("A\r\nB\r\nC\r\nD", HtmlToText.Instance.ConvertHTMLToText("<b>A</b><br/>B</p>C<div class=\"x\">D"));
            Assert.AreEqual("A\tB", HtmlToText.Instance.ConvertHTMLToText("<table><tr><td>A</td><td>B</td></tr></table>"));
        }

        [Test]
        public void ConvertHTMLToText_MarksCommentsAndDecodesEntities()
        {
            Assert.AreEqual("Text [Comment: check this] end",
                HtmlToText.Instance.ConvertHTMLToText("Text <span class=\"writely-comment\" id=\"c1\">check this</span> end"));
            Assert.AreEqual("<a> & @ 'x'", HtmlToText.Instance.ConvertHTMLToText("&lt;a&gt; &amp; &#64; &apos;x&apos;"));
        }

        [Test]
        public void ConvertHTMLToText_ThrowsOnHostedLoginPage()
        {
            // NUnit's Assert.Throws matches the exact type, so a subclass of Exception would fail
            // this test.
            Assert.Throws<Exception>(() => HtmlToText.Instance.ConvertHTMLToText("<html><body class=\"hostedlogin\">Sign in</body></html>"));
        }

        [Test]
        public void GetAllTags_ListsEachTagOnItsOwnLine()
        {
            // Tags come out in order, each followed by CRLF, and the text between them is dropped.
            Assert.AreEqual("<p>\r\n<a href=\"x\">\r\n</a>\r\n", HtmlToText.Instance.GetAllTags("<p>Go <a href=\"x\">here</a>"));
        }
    }
}
