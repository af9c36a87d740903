namespace dcp170D
{
	//
	// Kinds of complex-column values (attachments, multi-value items, version history) named by
	// the abstract evaluation results in Gvc.cs. The file engine writes no complex columns, so
	// nothing creates these and they carry no members.
	//
	internal sealed class Gvf { }
	internal sealed class GvG { }
	internal sealed class GvH { }
	internal sealed class GvN { }
	internal sealed class Gvs { }
	internal sealed class GvT { }
	internal sealed class GNI { }
}
