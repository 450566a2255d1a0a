/*
 * Stores written bytes in a growing list of 64-byte arrays, so a write can go to any position
 * without resizing one large buffer. Each position is split into the start of its block and an
 * offset inside that block. SetOffset keeps currentBlock pointing at the block that holds the
 * position, and fetches or allocates it through GetBlockAt. Write and WriteByte store at the
 * position and advance it, and Read and ReadByte do the same in reverse. Flush copies everything
 * from zero up to the current position into output, which FlushAndReturn hands back.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class UnboundStream : System.IO.Stream
{

    /// <summary>
    /// Block holding the current position; after every SetOffset it is dataBlocks[blockOffset /
    /// blockSize].
    /// </summary>
    byte[] currentBlock;
    private const int	blockSize = 64;
  
    /// <summary>
    /// Position inside currentBlock, 0 to 63 for non-negative positions.
    /// </summary>
    private int			innerOffset;
    /// <summary>
    /// Position where currentBlock starts, always a multiple of 64.
    /// </summary>
    private int			blockOffset;
  
    
    public byte[]	output; // lol bad design but easy


    /// <summary>
    /// Block i covers positions i*64 to i*64+63. Blocks are only ever appended and start
    /// zero-filled.
    /// </summary>
    private List<byte[]>	dataBlocks = new List<byte[]>();




    public UnboundStream()
    {
        currentBlock = new byte[blockSize];
        dataBlocks.Add(currentBlock);
    }

    int offset
    {
        get
        {
            return blockOffset + innerOffset;
        }
    }

    #region Stream Implementation

    public override bool CanSeek
    {
        get
        {
            return true;
        }
    }

    public override bool CanRead
    {
        get
        {
            return true;
        }
    }

    public override bool CanTimeout
    {
        get
        {
            return true;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return true;
        }
    }

    public override long Length
    {
        get
        {
            return 2147483647;
        }
    }

    public override long Position
    {
        get
        {
            return this.offset;
        }
        set
        {
            this.SetOffset((int)value);
        }
    }

    /// <summary>
    /// Position 130 gives innerOffset 2 and blockOffset 128, the third block. The block is looked
    /// up again only when its start changes.
    /// </summary>
    void SetOffset(int offset)
    {
        this.innerOffset = offset % blockSize;
        var blockOffset = offset / blockSize * blockSize;
        if (blockOffset != this.blockOffset)
        {
            this.blockOffset = blockOffset;
            currentBlock = this.GetBlockAt(blockOffset);
        }
    }

    public override long Seek(long off, System.IO.SeekOrigin origin)
    {
        long nextOffset;
        switch (origin)
        {
            case System.IO.SeekOrigin.Begin:
                {
                    nextOffset = off;
                    break;
                }
            case System.IO.SeekOrigin.Current:
                {
                    nextOffset = this.offset + off;
                    break;
                }
            case System.IO.SeekOrigin.End:
                {
                    nextOffset = this.offset + off; // I don't know how you get a 'length' for an unbound stream so I left it at this
                    break;
                }
            default:
                {
                    return this.offset;
                }
        }
        this.SetOffset((int)nextOffset);
        return nextOffset;
    }

    /// <summary>
    /// The block index is offset / 64. If it lies past the end, zero-filled blocks are appended
    /// until it exists: with 2 blocks held, offset 300 (index 4) appends 3. For indexes already
    /// held the count is zero or negative and nothing is added.
    /// </summary>
    byte[] GetBlockAt(int offset)
    {
        var index = offset / blockSize;
        var lastIndex = this.dataBlocks.Count - 1;
        var missingCount = index - lastIndex;
        for (var j = 0; j < missingCount; j++)
        {
            this.dataBlocks.Add(new byte[blockSize]);
        }
        return this.dataBlocks[index];
    }

    /// <summary>
    /// Copies in chunks that stop at the end of the current block or at the end of the data,
    /// whichever comes first. From position 60 with 10 bytes, the first pass copies 4 bytes up to
    /// 64, and the second copies the remaining 6, ending at 70.
    /// </summary>
    public override void Write(byte[] buffer, int bufferOffset, int bufferCount)
    {
        int targetOffset = this.offset + bufferCount;

        while (this.offset < targetOffset)
        {
            var chunkEnd = this.blockOffset + blockSize;
            if (chunkEnd > targetOffset)
            {
                chunkEnd = targetOffset;
            }
            var chunkLength = chunkEnd - this.offset;
            Array.Copy(buffer, bufferOffset, this.currentBlock, innerOffset, chunkLength);
            // Reaching a block boundary here is what moves currentBlock on to the next block,
            // appending it if needed.
            this.SetOffset(chunkEnd);
            bufferOffset += chunkLength;
        }
    }

    public override void WriteByte(byte b)
    {
        // innerOffset stays below 64, so this index is inside the block. The advance then crosses
        // into the next block when it reaches 64.
        currentBlock[this.innerOffset] = b;
        this.SetOffset(this.offset + 1);
    }

    public override void Flush()
    {
        // Sized by the current position, not by the furthest byte ever written, so Position must
        // sit at the end of the data when this runs.
        this.output = new byte[this.offset];
        // Number of blocks below the position: position 130 gives 3 blocks, copied as 64, 64 and 2
        // bytes.
        int blockCount = this.CeilDivideInteger(this.offset, blockSize);
        for (int i = 0; i < blockCount; i++)
        {
            byte[] block = this.GetBlockAt(i * blockSize);
            int length = this.offset - i * blockSize;
            if (length > blockSize)
            {
                length = blockSize;
            }
            Array.Copy(block, 0, this.output, i * blockSize, length);
        }
    }

    // Terrible, but works

    public byte[] FlushAndReturn()
    {
        this.Flush();
        return this.output;
    }

    /// <summary>
    /// Reads byte by byte through ReadByte and always reports count as read.
    /// </summary>
    public override int Read(byte[] buffer, int readOffset, int count)
    {
        for (int i = 0; i < count; i++)
        {
            buffer[readOffset + i] = (byte)ReadByte();
        }
        return count;
    }

    public override int ReadByte()
    {
        // Positions never written read as zero, since blocks start zero-filled.
        var result = (int)currentBlock[innerOffset];
        this.SetOffset(this.offset + 1);
        return result;            
    }

    public override void SetLength(long length)
    {
        throw new NotSupportedException();
    }


    /// <summary>
    /// Integer division rounded up for positive values: (130 + 63) / 64 = 3.
    /// </summary>
    int CeilDivideInteger(int n, int d)
    {
        return (n + d - 1) / d;
    } 

    #endregion

}
