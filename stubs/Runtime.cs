// Stand-ins for the small parts of the C++ runtime and of Windows that the editor's code names:
// std.NativeString, the C++ string whose layout EditorForm.Save reads; Native.@new and Native.delete,
// C++'s operator new and delete on raw native memory; HINSTANCE__, the Windows module-handle type.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace std
{
	// 24 bytes: the characters inline at offset 0 until a string outgrows the 16-byte buffer with its
	// terminator, from then on a pointer to them there; the length at 16; the capacity at 20, 16 or
	// more only when the characters are on the heap.
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	public unsafe struct NativeString
	{
		[FieldOffset(0)]
		private fixed sbyte buffer[16];

		[FieldOffset(0)]
		private sbyte* heap;

		[FieldOffset(16)]
		private uint size;

		[FieldOffset(20)]
		private uint capacity;

		// Makes an empty string in the memory given.
		public static NativeString* Construct(void* memory)
		{
			var text = (NativeString*)memory;
			text->buffer[0] = 0;
			text->size = 0U;
			text->capacity = 15U;
			return text;
		}

		public static void Assign(NativeString* text, string value)
		{
			var bytes = Encoding.Default.GetBytes(value);
			var chars = text->capacity >= 16U ? text->heap : text->buffer;
			text->size = (uint)bytes.Length;
			if (bytes.Length > text->capacity)
			{
				if (text->capacity >= 16U)
				{
					Native.delete(text->heap, text->capacity + 1U);
				}
				text->capacity = (uint)bytes.Length;
				text->heap = (sbyte*)Native.@new(text->capacity + 1U);
				chars = text->heap;
			}
			Marshal.Copy(bytes, 0, (IntPtr)chars, bytes.Length);
			chars[bytes.Length] = 0;
		}

		public static void Destroy(NativeString* text)
		{
			if (text->capacity >= 16U)
			{
				Native.delete(text->heap, text->capacity + 1U);
			}
			Native.delete(text, (uint)sizeof(NativeString));
		}
	}
}

public struct HINSTANCE__
{
}

public static unsafe partial class Native
{
	public static void* @new(uint size)
	{
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	public static void delete(void* memory, uint size)
	{
		Marshal.FreeHGlobal((IntPtr)memory);
	}
}
