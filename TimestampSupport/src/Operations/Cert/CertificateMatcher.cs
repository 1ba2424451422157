/*
 * Decides whether a certificate's issuer and subject names meet keyword conditions registered
 * beforehand. Callers add conditions with AddIssuerKeywords and AddSubjectKeywords, each mapping
 * an attribute name to substrings. IsMatch parses both distinguished names into name-to-value
 * dictionaries with ParseNameAttributes. It then requires every registered attribute to be present
 * and to contain every one of its substrings, ignoring case. With no conditions registered,
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace TimestampSupport.Operations.Cert
{
    /// <summary>
    /// 証明書が設定された条件に合致するかの判定を行うクラスです。
    /// </summary>
    internal class CertificateMatcher
    {
        /// <summary>
        /// Keys are attribute names, looked up case-sensitively against the trimmed names from
        /// ParseNameAttributes. Values are substrings, and all of them must appear.
        /// </summary>
        private readonly Dictionary<string, string[]> _issuerKeywords = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string[]> _subjectKeywords = new Dictionary<string, string[]>();

        /// <summary>
        /// 認証局(issuer)に対する検索条件を追加する
        /// </summary>
        public void AddIssuerKeywords(string key, params string[] values)
        {
            if (_issuerKeywords.ContainsKey(key))
            {
                // Union merges and drops duplicates, so adding "A","B" and then "B","C" under one
                // key leaves A, B, C.
                _issuerKeywords[key] = _issuerKeywords[key].Union(values).ToArray();
            }
            else
            {
                // The first call for a key stores the given array as it is.
                _issuerKeywords.Add(key, values);
            }
        }

        /// <summary>
        /// 証明書所有者(subject)に対する検索条件を追加する
        /// </summary>
        public void AddSubjectKeywords(string key, params string[] values)
        {
            if (_subjectKeywords.ContainsKey(key))
            {
                // Merges the same way as the issuer conditions, keeping each substring once.
                _subjectKeywords[key] = _subjectKeywords[key].Union(values).ToArray();
            }
            else
            {
                _subjectKeywords.Add(key, values);
            }
        }

        /// <summary>
        /// 指定された証明書が指定された条件に含まれているかを判定する
        /// </summary>
        public bool IsMatch(X509Certificate2 certificate)
        {
            if (certificate is null)
            {
                // A null certificate never matches, even when no conditions are registered.
                return false;
            }
            return IsMatch(certificate.Issuer, certificate.Subject);
        }

        /// <summary>
        /// 認証局情報、証明書所有者情報のペアが指定された条件に含まれているかを判定する
        /// </summary>
        internal bool IsMatch(string issuer, string subject)
        {
            // 検索条件の設定がない場合は常に false を返す
            if (_issuerKeywords.Count == 0 && _subjectKeywords.Count == 0)
            {
                return false;
            }

            // Parsing never throws. Malformed text yields the attributes read before the error,
            // and null or empty text yields an empty dictionary, so any condition on it fails.
            var issuerAttrs = ParseNameAttributes(issuer);
            var subjectAttrs = ParseNameAttributes(subject);

            // 認証局のチェック
            foreach (var kv in _issuerKeywords)
            {
                // A registered attribute missing from the name fails the whole match.
                if (!issuerAttrs.ContainsKey(kv.Key))
                {
                    return false;
                }

                string value = issuerAttrs[kv.Key];

                foreach (string keyword in kv.Value)
                {
                    // Example: the condition CN with "time" and the issuer "CN=TimeStamp CA, O=X"
                    // give CN = "TimeStamp CA", which contains "time" ignoring case, so the check
                    // passes.
                    if (value.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        return false;
                    }
                }
            }

            // 証明書所有者のチェック
            foreach (var kv in _subjectKeywords)
            {
                if (!subjectAttrs.ContainsKey(kv.Key))
                {
                    return false;
                }

                string value = subjectAttrs[kv.Key];

                foreach (string keyword in kv.Value)
                {
                    if (value.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        return false;
                    }
                }
            }

            // Reached only when every issuer and subject condition holds, which makes the
            // conditions an AND across all keys and keywords.
            return true;
        }

        /// <summary>
        /// DN（識別名）を属性辞書に変換する
        /// </summary>
        private Dictionary<string, string> ParseNameAttributes(string text)
        {
            Dictionary<string, string> attrs = new Dictionary<string, string>();

            try
            {
                // Null becomes an empty string, which splits into one empty piece. That piece has
                // no '=' and makes the second loop throw, which the catch below absorbs.
                List<string> list = (text ?? "").Split(',').ToList();

                //--------------------------------------
                // カンマで分割した値を適切に修正する
                //--------------------------------------

                // 同じ属性の値にカンマが含まれている場合は文字列を結合する
                // e.g.) 'O=ABC,DEF CO.,LTD.,' -> 'O=ABC',  'DEF CO.',  'LTD.,'
                //                            -> 'O=ABC', 'DEF CO., LTD.,'
                for (int i = 1; i < list.Count; i++)
                {
                    // A piece without '=' is joined to the previous piece with its comma restored.
                    // The i-- makes the next pass check the same index again, which now holds the
                    // following piece.
                    if (!list[i].Contains("="))
                    {
                        list[i - 1] = list[i - 1] + ","+ list[i];
                        list.RemoveAt(i);
                        i--;
                    }
                }

                for (int i = 0; i < list.Count; i++)
                {
                    // Splits at the first '=' only, so a value may itself contain '='.
                    string[] pair = list[i].Split(new char[] { '=' }, 2);

                    if (2 != pair.Length)
                    {
                        throw new FormatException("書式不正 : " + text);
                    }

                    // A piece with an empty name, such as "=x", is joined to the previous piece
                    // with no separator. i drops by 2 so that, after the increment, the loop
                    // parses the merged previous piece again. At index 0 there is nothing to join
                    // to, so it throws.
                    if (string.IsNullOrEmpty(pair[0]))
                    {
                        if (i == 0)
                        {
                            throw new FormatException("書式不正 : " + text);
                        }

                        list[i - 1] = list[i - 1] + list[i];
                        list.RemoveAt(i);
                        i = i - 2;
                        continue;
                    }

                    // Example: in `O="A,X=Y", C=JP` the pieces `O="A` and `X=Y"` both contain '=',
                    // so they survive the first loop. Here `"A` opens a quote without closing it,
                    // so they are joined again into `O="A,X=Y"` and the same index is reparsed,
                    // giving O = `A,X=Y`. The last piece is never extended.
                    if (pair[1].StartsWith("\"") && !pair[1].EndsWith("\"") && i != list.Count - 1)
                    {
                        list[i] = list[i] + ',' + list[i + 1];
                        list.RemoveAt(i + 1);
                        i--;
                        continue;
                    }

                    //-----------
                    // 値を整形
                    //-----------
                    pair[0] = pair[0].Trim().Trim('"');
                    // Whitespace is trimmed first and then any surrounding quotes, so ` "ABC" `
                    // becomes ABC.
                    pair[1] = pair[1].Trim().Trim('"');

                    // 属性名/値に `\` のみで構成されている文字列がある場合は2文字にする
                    // e.g.) `\,` -> `\\,`
                    pair[0] = String.Join("", pair[0].Split('\\').Select(w => string.IsNullOrEmpty(w) ? @"\" : w).ToArray());
                    // The value is split at each backslash and rejoined with empty segments turned
                    // into one backslash: `a\,b` gives "a", ",b" and so `a,b`; `a\\b` gives "a",
                    // "", "b" and so `a\b`; `\,` gives "", "," and so `\,`.
                    pair[1] = String.Join("", pair[1].Split('\\').Select(w => string.IsNullOrEmpty(w) ? @"\" : w).ToArray());

                    // A repeated attribute name overwrites the earlier one, so "OU=A, OU=B" leaves
                    // OU = "B".
                    attrs[pair[0]] = pair[1];
                }
            }
            catch { }

            // Holds whatever was parsed before any error.
            return attrs;
        }
    }
}
