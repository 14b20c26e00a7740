// Replacement for the CLZF2 plug-in: LZF compression, written here from the published description of the LZF format.
using System;
using System.IO;

/// <summary>
/// LZF: a stream of runs, each starting with a control byte. A control byte below 32 is followed by
/// control+1 literal bytes. Otherwise its top three bits give the match length minus 2 (7 means a
/// further byte is added), its low five bits and the next byte give the distance back minus 1 (up to
/// 8192); the match is copied from what was already produced, and may overlap it.
/// </summary>
public static class CLZF2
{
    private const int HashLog = 14;
    private const int HashSize = 1 << HashLog;
    private const int MaxLiteral = 1 << 5;
    private const int MaxOffset = 1 << 13;
    private const int MaxMatch = (1 << 8) + (1 << 3);

    public static byte[] Compress(byte[] input)
    {
        if (input == null) throw new ArgumentNullException(nameof(input));
        int n = input.Length;
        if (n == 0) return new byte[0];

        // Worst case: every byte a literal, one control byte per 32 literals.
        var output = new byte[n + n / MaxLiteral + 2];
        // Last position + 1 of each 3-byte sequence's hash; 0 = never seen.
        var table = new int[HashSize];
        int ip = 0, op = 0, lit = 0;
        int litControl = op++;

        while (ip < n)
        {
            if (ip < n - 2)
            {
                int h = Hash(input, ip);
                int r = table[h] - 1;
                table[h] = ip + 1;
                int off = ip - r - 1;
                if (r >= 0 && off < MaxOffset && input[r] == input[ip] && input[r + 1] == input[ip + 1] && input[r + 2] == input[ip + 2])
                {
                    int maxLen = Math.Min(MaxMatch, n - ip);
                    int len = 3;
                    while (len < maxLen && input[r + len] == input[ip + len])
                        len++;

                    // Close the pending literal run, or drop its unused control byte.
                    if (lit > 0) output[litControl] = (byte)(lit - 1);
                    else op--;

                    int l = len - 2;
                    if (l < 7)
                        output[op++] = (byte)((off >> 8) + (l << 5));
                    else
                    {
                        output[op++] = (byte)((off >> 8) + (7 << 5));
                        output[op++] = (byte)(l - 7);
                    }
                    output[op++] = (byte)off;

                    litControl = op++;
                    lit = 0;
                    for (int k = 1; k < len && ip + k < n - 2; k++)
                        table[Hash(input, ip + k)] = ip + k + 1;
                    ip += len;
                    continue;
                }
            }

            output[op++] = input[ip++];
            if (++lit == MaxLiteral)
            {
                output[litControl] = MaxLiteral - 1;
                litControl = op++;
                lit = 0;
            }
        }

        if (lit > 0) output[litControl] = (byte)(lit - 1);
        else op--;

        var result = new byte[op];
        Buffer.BlockCopy(output, 0, result, 0, op);
        return result;
    }

    /// <summary>
    /// Decodes into at most outputLength bytes; data that decodes to more, or refers before the start,
    /// is rejected. Data that decodes to fewer bytes gives a shorter array (callers compare lengths).
    /// </summary>
    public static byte[] Decompress(byte[] input, int outputLength)
    {
        if (input == null) throw new ArgumentNullException(nameof(input));
        if (outputLength < 0) throw new ArgumentOutOfRangeException(nameof(outputLength));

        var output = new byte[outputLength];
        int ip = 0, op = 0, n = input.Length;
        while (ip < n)
        {
            int ctrl = input[ip++];
            if (ctrl < MaxLiteral)
            {
                int len = ctrl + 1;
                if (ip + len > n) throw new InvalidDataException("LZF literal run past the end of the input");
                if (op + len > outputLength) throw new InvalidDataException("LZF data longer than the expected length");
                Buffer.BlockCopy(input, ip, output, op, len);
                ip += len;
                op += len;
            }
            else
            {
                int len = ctrl >> 5;
                if (len == 7)
                {
                    if (ip >= n) throw new InvalidDataException("LZF match past the end of the input");
                    len += input[ip++];
                }
                len += 2;
                if (ip >= n) throw new InvalidDataException("LZF match past the end of the input");
                int r = op - ((ctrl & 0x1f) << 8) - input[ip++] - 1;
                if (r < 0) throw new InvalidDataException("LZF match before the start of the output");
                if (op + len > outputLength) throw new InvalidDataException("LZF data longer than the expected length");
                // Byte by byte: the source may overlap what this copy writes.
                for (int i = 0; i < len; i++)
                    output[op++] = output[r++];
            }
        }

        if (op == outputLength) return output;
        var shorter = new byte[op];
        Buffer.BlockCopy(output, 0, shorter, 0, op);
        return shorter;
    }

    private static int Hash(byte[] data, int i)
    {
        uint v = (uint)((data[i] << 16) | (data[i + 1] << 8) | data[i + 2]);
        return (int)((v * 2654435761u) >> (32 - HashLog));
    }
}
