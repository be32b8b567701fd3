/*
 * Exposes a fixed-length window of another stream, starting wherever that stream was positioned
 * when the wrapper was built. The wrapper keeps no cursor of its own: every position is the base
 * stream's position minus the saved start, so moving either stream moves both. Reads and writes
 * are capped at the window's end.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Runtime.InteropServices;

namespace RenbeNo;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
internal sealed class BoundedStream : Stream
{
	private readonly Stream baseStream;

	/// <summary>
	/// Base-stream position of the window's first byte; every Position is translated by adding or
	/// subtracting it.
	/// </summary>
	private long startOffset;

	private readonly long length;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public BoundedStream(Stream stream, long length)
	{
		baseStream = stream;
		// Taken from the base stream's current position, so the caller must place the base stream
		// at the section start before constructing.
		startOffset = stream.Position;
		this.length = length;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public long GetPosition()
	{
		return baseStream.Position - startOffset;
	}

	public override bool CanRead
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return true;
		}
	}

	public override bool CanSeek
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return true;
		}
	}

	public override bool CanWrite
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return true;
		}
	}

	public override long Length
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return length;
		}
	}

	public override long Position
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return GetPosition();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			// Example: with startOffset 100, setting 10 moves the base stream to 110.
			baseStream.Position = startOffset + value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override int Read(byte[] buffer, int offset, int count)
	{
		// At or past the section end, report end of stream without reading the base stream.
		if (Position >= Length)
		{
			return 0;
		}
		// Example: Position 45, Length 50 and count 20 give min(20, 5) = 5 bytes requested.
		int readCount = (int)Math.Min(count, Length - Position);
		readCount = baseStream.Read(buffer, offset, readCount);
		if (readCount < 0)
		{
			return -1;
		}
		return readCount;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Flush()
	{
		baseStream.Flush();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override long Seek(long offset, SeekOrigin origin)
	{
		// Example: Seek(-10, End) with Length 50 sets Position to 40. Any origin other than Begin
		// or Current counts as End.
		Position = offset + origin switch
		{
			SeekOrigin.Begin => 0L,
			SeekOrigin.Current => Position,
			_ => Length,
		};
		return Position;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void SetLength(long value)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Write(byte[] buffer, int offset, int count)
	{
		// Caps the write at the bytes left in the section, none past its end, as Read caps its count.
		baseStream.Write(buffer, offset, (int)Math.Max(0L, Math.Min(count, Length - Position)));
	}

	/// <summary>
	/// Left empty, so disposing this wrapper leaves the base stream open.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void Dispose(bool disposing)
	{
	}
}
