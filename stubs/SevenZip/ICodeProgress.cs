// Stand-in for the LZMA SDK's SevenZip.ICodeProgress: the progress callback the coders take (LZMA.cs passes null).
namespace SevenZip
{
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	}
}
