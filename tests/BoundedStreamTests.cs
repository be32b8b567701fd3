/*
 * Unit tests for BoundedStream as a window over a MemoryStream holding "HEADERhello worldTRAILER".
 * Section opens the 11-byte window over "hello world" at offset 6, and positions inside it count
 * from that start.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

namespace RenbeNo;

public class BoundedStreamTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test starts with unchanged bytes.
	/// </summary>
	private readonly MemoryStream baseStream = new MemoryStream(Encoding.ASCII.GetBytes("HEADERhello worldTRAILER"));

	[MethodImpl(MethodImplOptions.NoInlining)]
	private BoundedStream Section()
	{
		baseStream.Position = 6;
		return new BoundedStream(baseStream, 11);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Read(Stream stream, int count)
	{
		byte[] buffer = new byte[count];
		// Only the returned count is decoded, so a read past the end gives a shorter or empty
		// string.
		return Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, count));
	}

	[Fact]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ReadStaysInsideTheSection()
	{
		BoundedStream section = Section();
		section.Position = 6;
		Assert.Equal("world", Read(section, 16));
		// 6 plus the 5 bytes read gives 11, the section end.
		Assert.Equal(11, section.Position);
		Assert.Equal(11, section.Length);
		Assert.Equal("", Read(section, 16));
	}

	[Fact]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void DisposeLeavesTheBaseStreamOpen()
	{
		Section().Dispose();
		Assert.Equal("hello", Read(baseStream, 5));
	}

	[Fact]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SeekMovesFromEachOrigin()
	{
		BoundedStream section = Section();
		Assert.Equal(6, section.Seek(6, SeekOrigin.Begin));
		Assert.Equal("world", Read(section, 16));
		// End is 11, so -5 gives 6, and Current minus 6 then gives 0.
		Assert.Equal(6, section.Seek(-5, SeekOrigin.End));
		Assert.Equal(0, section.Seek(-6, SeekOrigin.Current));
		Assert.Equal("hello", Read(section, 5));
	}

	[Fact]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void WriteStopsAtTheSectionEnd()
	{
		BoundedStream section = Section();
		section.Write(Encoding.ASCII.GetBytes("HELLO"), 0, 5);
		Assert.Equal(5, section.Position);
		section.Position = 8;
		// Only 11 minus 8, so 3 bytes fit: "123" overwrites "rld" and "45" is dropped.
		section.Write(Encoding.ASCII.GetBytes("12345"), 0, 5);
		section.Flush();
		Assert.Equal("HEADERHELLO wo123TRAILER", Encoding.ASCII.GetString(baseStream.ToArray()));
	}
}
