// Stand-in for the Android platform (Mono.Android): the Java.Lang, Java.IO and Java.Util types the app uses.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang {
	public class Object : IDisposable {
		public Object() { }
		protected Object(IntPtr handle, JniHandleOwnership transfer) { }
		/// <summary>
		/// Does nothing here; in Xamarin.Android, Dispose releases the object's JNI handle.
		/// </summary>
		public void Dispose() { }
	}

	public interface ICharSequence {
		int Length();
		char CharAt(int index);
		string ToString();
	}

	public class Throwable : System.Exception {
		public Throwable() { }
		public Throwable(string message) : base(message) { }
	}

	public class Thread : Object {
		[ThreadStatic] static Thread current;
		public static Thread CurrentThread() => current ??= new Thread();
	}
}

namespace Java.IO {
	public class File : Java.Lang.Object {
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public string AbsolutePath { get; }
		public string Path => AbsolutePath;
		public override string ToString() => AbsolutePath;
	}

	public class FileNotFoundException : Java.Lang.Throwable {
		public FileNotFoundException(string message) : base(message) { }
	}
}

namespace Java.Util {
	public class ArrayList : Java.Lang.Object {
		internal readonly List<object> Items = new List<object>();
		public bool Add(Java.Lang.Object item) { Items.Add(item); return true; }
		public int Size() => Items.Count;
	}
}
