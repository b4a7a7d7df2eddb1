/*
 * Static helpers for cutting substrings without throwing on short or empty text, converting
 * between hex text and byte arrays, measuring text with characters above code 128 counted as two
 * units, and checking input with per-character loops or regular expressions. No method keeps
 * state, so calls can come in any order. Most methods catch exceptions and return an empty string,
 * null or zero, so those values can mean either empty input or a failed operation.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

public static class StringHandle // 문자열 처리
{
    // 좌측부터 N길이만큼 자르기
    public static string Left( string strVal, int nLength )
    {
        // Null and empty input both give an empty string, never null.
        if ( string.IsNullOrEmpty( strVal ) )
        {
            return string.Empty;
        }

        try
        {
            // Clamping keeps Substring in range when the request is longer than the text, so "abc"
            // with 5 gives "abc". A negative length still makes Substring throw and falls to the
            // empty result below.
            if ( strVal.Length < nLength ) { nLength = strVal.Length; }
            return strVal.Substring( 0, nLength );
        }
        catch
        {
            return string.Empty;
        }
    }

    // 16진수 문자열 => 바이트배열
    public static byte[] StringToHex( string strText )
    {
        // Input is read as pairs of hex digits, so "0aFF" becomes {0x0A, 0xFF}. HexNumber parsing
        // accepts letters in either case.
        if ( string.IsNullOrEmpty( strText ) )
        {
            return null;
        }

        try
        {
            byte[] result = new byte[strText.Length / 2];
            // With an odd length the last Substring(i, 2) runs past the end and throws, so the
            // catch returns null rather than a partial array. A non-hex pair ends the same way.
            for ( int i = 0; i < strText.Length; i += 2 )
            {
                result[i / 2] = byte.Parse( strText.Substring( i, 2 ), NumberStyles.HexNumber );
            }

            return result;
        }
        catch
        {
            return null;
        }
    }

    // 바이트 배열 => 16진수 문자열
    public static string HexToString( byte[] byText )
    {
        if ( byText == null || byText.Length < 1 )
        {
            return string.Empty;
        }

        try
        {
            StringBuilder builder = new StringBuilder();
            string hexdig = "0123456789ABCDEF";
            foreach ( byte n in byText )
            {
                // The high nibble (n >> 4) and the low nibble (n & 0xF) each index the table,
                // giving two characters per byte, so 0xAF yields "AF" before lowercasing.
                builder.Append( hexdig[n >> 4] );
                builder.Append( hexdig[n & 0xF] );
            }

            return builder.ToString().ToLower();   // 반드시 소문자로, 동일한 암호화는 대소문자의 차이를 씁니다.
        }
        catch
        {
            return string.Empty;
        }
    }

    // 우측부터 N길이만큼 자르기
    public static string Right( string strVal, int nLength )
    {
        if ( string.IsNullOrEmpty( strVal ) )
        {
            return string.Empty;
        }

        try
        {
            // The start is counted back from the end. "abcdef" with 2 gives start 4 and "ef". With
            // 10 the start clamps to 0 and the count to 6, so the whole text is returned.
            int nStart = strVal.Length - nLength;
            int nCount = nLength;
            if ( nStart < 0 ) { nStart = 0; }
            if ( nStart + nCount > strVal.Length ) { nCount = strVal.Length - nStart; }

            return strVal.Substring( nStart, nCount );
        }
        catch
        {
            return string.Empty;
        }
    }

    // 문자열에서 중간 자르기
    public static string Mid( string strVal, int nStart, int nLength )
    {
        if ( string.IsNullOrEmpty( strVal ) )
        {
            return string.Empty;
        }

        // A start equal to the length passes this check but gives a zero count, so the result is
        // still empty.
        if ( nStart > strVal.Length )
        {
            return string.Empty;
        }

        int nCount = nLength;
        // The count is cut to what remains, so "abcdef" from 2 for 10 gives count 4 and "cdef". A
        // negative start makes Substring throw, which is caught below.
        if ( nStart + nCount > strVal.Length )
        {
            nCount = strVal.Length - nStart;
        }

        try
        {
            return strVal.Substring( nStart, nCount );
        }
        catch
        {
            return string.Empty;
        }
    }

    // 문자열 바이트 길이 구하기
    public static int ByteLength( string strText )
    {
        if ( string.IsNullOrEmpty( strText ) )
        {
            return 0;
        }

        int nCodeLen = 0;

        try
        {
            foreach ( char strCode in strText.ToCharArray() )
            {
                // 아스키 코드, 유니코드 확인
                int nAscCode = Convert.ToInt32( strCode );
                // A char code above 128 counts as two and any other as one, so "a한" measures 3,
                // and code 128 itself counts as one. Characters are UTF-16 code units, so a
                // surrogate pair counts as four.
                if ( nAscCode > 128 )
                {
                    nCodeLen += 2;	// 유니코드 한글, 2바이트로 체크
                }
                else if ( nAscCode >= 0 )
                {
                    nCodeLen += 1;	// 아스키 영문, 숫자, 특수문자 1바이트로 체크
                }
                else
                {
                    nCodeLen += 2;
                }
            }

            return nCodeLen;
        }
        catch
        {
            return 0;
        }
    }

    // 문자열 바이트 끊기
    public static string CutByte( string strVal, int strLength, string strReplace = "" )
    {
        if ( string.IsNullOrEmpty( strVal ) )
        {
            return string.Empty;
        }

        if ( strLength < 1 )
        {
            return string.Empty;
        }

        int nCodeIndex = 0;
        int nCodeLen = 0;
        int nAscCode = 0;
        int nCodeType = 0;

        try
        {
            // The same one-or-two rule as ByteLength sets each character's width. The loop stops
            // at the first character that would pass the limit, leaving nCodeIndex as the number
            // of characters kept.
            foreach ( char strCode in strVal.ToCharArray() )
            {
                // 아스키 코드, 유니코드 확인
                nAscCode = Convert.ToInt32( strCode );
                if ( nAscCode > 128 )
                {
                    nCodeType = 2;	// 유니코드 한글, 2바이트로 체크
                }
                else if ( nAscCode >= 0 )
                {
                    nCodeType = 1;	// 아스키 영문, 숫자, 특수문자 1바이트로 체크
                }
                else
                {
                    nCodeType = 2;
                }

                // 잘라내기 길이가 초과할 경우 빠져나감
                if ( nCodeLen + nCodeType > strLength )
                {
                    break;
                }
                else
                {
                    nCodeLen += nCodeType;
                    nCodeIndex++;
                }
            }

            if ( strReplace == null )
            {
                strReplace = string.Empty;
            }

            // The replacement is appended only when something was cut, so "ab한글" with limit 4 and
            // "..." gives "ab한...", while text that fits comes back unchanged. The suffix does not
            // count against the limit.
            if ( nCodeIndex < strVal.Length )
            {
                strVal = strVal.Substring( 0, nCodeIndex ) + strReplace;
            }
            else
            {
                strVal = strVal.Substring( 0, nCodeIndex );
            }

            return strVal;
        }
        catch
        {
            return string.Empty;
        }
    }

    // 좌측, 우측 공백 제거
    public static string Trim( object objVal )
    {
        string strVal = string.Empty;
        if ( objVal != null )
        {
            try
            {
                // Any non-null object is turned into text with Convert.ToString before trimming,
                // so numbers can be passed. A string argument binds to the string overload below
                // instead.
                strVal = Convert.ToString( objVal ).Trim();
            }
            catch
            {
                strVal = string.Empty;
            }
        }

        return strVal;
    }

    public static string Trim( string strVal )
    {
        string strResult = string.Empty;
        if ( !string.IsNullOrEmpty( strVal ) )
        {
            try
            {
                strResult = strVal.Trim();
            }
            catch
            {
                strResult = string.Empty;
            }
        }

        return strResult;
    }

    /// <summary>
    /// 해당 문자열이 숫자형식외 일 경우
    /// </summary>
    /// <param name="strVal"></param>
    /// <returns></returns>
    public static bool IsNotSingle( string strVal )
    {
        if ( string.IsNullOrEmpty( strVal ) )
        {
            return true;
        }

        int nLength = strVal.Length;
        int nCount = 0;

        for ( int i = 0; i < nLength; i++ )
        {
            char strTemp = strVal[i];
            // A minus sign is allowed only as the first character and only when more follow, so
            // "-1.5" passes while "-" and "1-2" return true.
            if ( strTemp == '-' && ( i > 0 || nLength == 1 ) )
            {
                return true;
            }

            // Only one decimal point is accepted, so "1.2.3" returns true at the second one.
            if ( strTemp == '.' )
            {
                nCount += 1;
                if ( nCount > 1 )
                {
                    return true;
                }
            }
            else if ( strTemp != '-' && char.IsNumber( strTemp ) == false )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 해당 문자열이 숫자형식외 일 경우
    /// </summary>
    /// <param name="strVal"></param>
    /// <returns></returns>
    public static bool IsNotInt( string strVal )
    {
        if ( string.IsNullOrEmpty( strVal ) )
        {
            return true;
        }

        int nLength = strVal.Length;
        for ( int i = 0; i < nLength; i++ )
        {
            char strTemp = strVal[i];
            if ( strTemp == '-' && ( i > 0 || nLength == 1 ) )
            {
                return true;
            }

            // char.IsNumber accepts any Unicode numeric character, not only 0 to 9. The test looks
            // at characters alone, with no length limit.
            if ( strTemp != '-' && char.IsNumber( strTemp ) == false )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 해당 문자열이 숫자형식외 일 경우
    /// </summary>
    /// <param name="strVal"></param>
    /// <returns></returns>
    public static bool IsNotNumber( string strVal )
    {
        if ( string.IsNullOrEmpty( strVal ) )
        {
            return true;
        }

        int nLength = strVal.Length;
        for ( int i = 0; i < nLength; i++ )
        {
            char strTemp = strVal[i];
            // Unlike IsNotInt, no sign is accepted here, and every character must be numeric.
            if ( char.IsNumber( strTemp ) == false )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 문자열이 영문어인지 체크
    /// </summary>
    /// <param name="strVal"></param>
    /// <returns></returns>
    public static bool IsEnglish( string strVal )
    {
        if ( string.IsNullOrEmpty( strVal ) )
        {
            return false;
        }

        // Only ASCII letters match, and the + needs at least one, so spaces, digits or accented
        // letters give false.
        Regex r = new Regex( "^[a-zA-Z]+$" );
        return r.IsMatch( strVal );
    }

    /// <summary>
    /// strText에서 시작 문자열은 항상 소문자 첫 글자(nStart) 부터 (nEnd) 까지만 7~20 글자 - 중복확인
    /// </summary>
    /// <returns></returns>
    public static bool IsId( string strText, int nStart, int nEnd )
    {
        if ( string.IsNullOrEmpty( strText ) == true )
        {
            return false;
        }

        // The first letter takes one slot, so each bound is lowered by one and the whole text must
        // be nStart to nEnd characters long. With 7 and 20 the pattern is
        // ^[a-z]{1}[a-z0-9_]{6,19}$.
        Regex r = new Regex( "^[a-z]{1}[a-z0-9_]{" + ( nStart - 1 ).ToString() + "," + ( nEnd - 1 ).ToString() +"}$" );
        return r.IsMatch( strText );
    }

    /// <summary>
    /// 특수문자 사용불가 문자(입력시 최소 시작 nStart 부터 nEnd ) - 중복확인
    /// </summary>
    /// <returns></returns>
    public static bool IsIdLow( string strText, int nStart, int nEnd )
    {
        if ( string.IsNullOrEmpty( strText ) == true )
        {
            return false;
        }

        // Here the bounds apply to the whole text, and a letter of either case, a digit or an
        // underscore may come first, so "A_1" passes with 3 and 10.
        Regex r = new Regex( "^[a-zA-Z0-9_]{" + nStart.ToString() + "," + nEnd.ToString() + "}$" );
        return r.IsMatch( strText );
    }

    /// <summary>
    /// 이메일 체킹
    /// </summary>
    /// <param name="strText"></param>
    /// <returns></returns>
    public static bool IsEmail( string strText )
    {
        if ( string.IsNullOrEmpty( strText ) == true )
        {
            return false;
        }

        Regex r = new Regex( @"^([a-zA-Z0-9_\.-]+)@([a-zA-Z0-9_\.-]+)\.([a-zA-Z\.]{2,6})$" );
        return r.IsMatch( strText );
    }
}
