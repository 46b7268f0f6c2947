using System;
using System.Text.RegularExpressions;
using System.Web;

namespace HtmlTools
{
class HtmlToText
{
	// Shared instance with default settings.
	public static readonly HtmlToText Instance = new HtmlToText();
	
	// Ctor.
	public HtmlToText()
	{
		// Default options.
		mNewline = "\r\n";
		mHTMLMarkupRegex = new Regex(mHTMLMarkupRegexStr,
				RegexOptions.IgnoreCase | RegexOptions.Multiline 
				| RegexOptions.Compiled);
		mHTMLSpanMarkupRegex = new Regex(mHTMLSpanMarkupRegexStr,
				RegexOptions.IgnoreCase | RegexOptions.Multiline 
				| RegexOptions.Compiled);
		mEscapeRegex = new Regex(mEscapeRegexStr,
				RegexOptions.IgnoreCase | RegexOptions.Multiline 
				| RegexOptions.Compiled);
	}

	

	// Regex for finding HTML markup components, such as
	// <a id="link1">, <img src=...>, </p>, <br/>, etc.
	private Regex mHTMLMarkupRegex;
	private string mHTMLMarkupRegexStr = @"(\<(/?[^\>]+)\>)";
	// Regex for finding span tags that hold document comments.
	private Regex mHTMLSpanMarkupRegex;
	/// <summary>
	/// The lazy body stops at the first closing span, so a nested span ends the comment early.
	/// </summary>
	private string mHTMLSpanMarkupRegexStr = @"(\<span[^\>]+writely-comment[^\>]+>)([\s\S]+?)(</span>)";
	
	// Regex for numeric ASCII escape sequences. Example: &#32; is converted to 
	// " " (space).
	private Regex mEscapeRegex;
	private string mEscapeRegexStr = @"(&#(\d+);)";
	
	// The line break written for block-level tags.
	public string mNewline;

	// Given a string containing HTML, strips the string of HTML markup
	// and returns the remaining text. This method has very basic rules 
	// and assumes well-formed HTML as input.
	//
	// Example:
	// <p>Line 1.</p><p>Line 2.</p> 
	// RETURNS "Line 1.\r\nLine 2."
	public string ConvertHTMLToText(string inHTML)
	{
		// Make a copy only to prevent possible side-effects... 
		string lRet = inHTML + " \n";
		int start;
		int ii;
		string tag;
		string lowerTag;
		
		bool foundTags = true;

		// Drop everything in front of the body tag.
		ii = lRet.IndexOf("<body");
		// When no body tag is found, the whole input is kept.
		if (ii > 0) {
			lRet = lRet.Substring(ii);
		}
// This check only sees the body tag when it was found and cut to the front.
if (lRet.StartsWith("<body class=\"hostedlogin\""))
{
	throw new Exception("Open file has encountered access the file contents with this account");					
}
		// Remove line breaks, then turn comment spans into text.
		lRet = lRet.Replace("\n", "");
		lRet = lRet.Replace("\r", "");

		// Comment spans are converted before tags are stripped; otherwise their span tags would be
		// deleted and the comment text left unmarked.
		lRet = mHTMLSpanMarkupRegex.Replace(lRet, 
		           	new MatchEvaluator(CommentMatcher));

			// Rescan after each bullet, newline or tab swap, because Replace changes the string
			// and every stored match index goes stale.
			while (foundTags)
			{
				foundTags = false;
				MatchCollection matchCol = mHTMLMarkupRegex.Matches(lRet);
				ii = matchCol.Count;
				// Walk the matches from last to first, so cutting one tag out leaves the stored
				// indexes of earlier matches still valid.
				while (ii > 0) 
				{
					ii--;
					Match matchTag = matchCol[ii];
					tag = matchTag.Groups[0].Value;
					lowerTag = tag.ToLower();
					if (lowerTag.StartsWith("<li"))
					{
						// Replace swaps every identical copy of this tag text at once, not just
						// this match.
						lRet = lRet.Replace(tag, "· ");
						foundTags = true;
						break;
					}
					else if (	lowerTag.StartsWith("<br")
							|| 	lowerTag.StartsWith("</p")
							||	lowerTag.StartsWith("</h")
							||	lowerTag.StartsWith("<div")
							||	lowerTag.StartsWith("</gdoc")
							||  lowerTag.StartsWith("</block")
							||  lowerTag.StartsWith("</li")
							||	lowerTag.StartsWith("</td")
							||	lowerTag.StartsWith("</tr"))
							{
								if (lowerTag.StartsWith("</td"))
								{
									lRet = lRet.Replace(tag, "\t");
								}
								else
								{
									lRet = lRet.Replace(tag, mNewline);
								}
								foundTags = true;
								break;
							}
					start = matchTag.Groups[0].Index;
					// The space appended to the input is never removed, so a tag at the very end
					// still has text after it and is cut out here.
					if (start + lowerTag.Length < lRet.Length)
					{
						lRet = lRet.Substring(0, start) 
							+ lRet.Substring(start + lowerTag.Length);
					}
				}
			}
			

			// Entities are decoded only after markup removal, so decoded '<' and '>' are not taken
			// for tags.
			lRet = HttpUtility.HtmlDecode(lRet);
			lRet = lRet.Replace("&apos;", "'");
			lRet = lRet.Trim();

		return lRet;
	}
	
	// Turns a comment span into bracketed comment text.
	public static string CommentMatcher(Match inMatch)
	{
		// This pattern always yields four groups, so the bracketed form is returned.
		if (inMatch.Groups.Count > 3)
		{
			return "[Comment: " + inMatch.Groups[2]  + "]";
		}
		return inMatch.Value;
	}
	
	// Handles numeric escapes like '&#64;' by translating them
	// to a single character.
	public static string EscapedNumericCharacterMatcher(Match inMatch)
	{
		string lRet = "";
		if (inMatch.Groups.Count > 2)
		{
			try
			{
				// Digits too large for an int throw here, and the result stays empty.
				int value = int.Parse(inMatch.Groups[2].Value);
				lRet = ((Char)value).ToString();
			}
			catch
			{
				//leave lRet as ""
			}
		}
		return lRet;
	}

	// Produces a list of all HTML tags and attributes found in a segment of HTML.
	public string GetAllTags(string inHTML)
	{
		string outStr = "";
		
		MatchCollection matchCol = mHTMLMarkupRegex.Matches(inHTML);

		string tag;
		foreach(Match matchTag in matchCol)
		{
			tag = matchTag.Groups[0].Value;
			outStr += tag + "\r\n";
		}
		return outStr;
	}
	


}
}
