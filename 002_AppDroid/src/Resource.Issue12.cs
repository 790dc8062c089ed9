#pragma warning disable 1591

namespace App.Droid {

	/// <summary>
	/// Resource ids that the M-R screens and the start look up and the first commit's generated
	/// pieces of this class do not hold. Each kind keeps its aapt type byte; the new entries are
	/// numbered from 0x1200 within it, clear of the generated ones, in name order. The layouts and
	/// values they name are under Resources/.
	/// </summary>
	public partial class Resource {

		public partial class Animation {
			public const int slide_left_in = 2130973184;
			public const int slide_left_out = 2130973185;
		}

		public partial class Drawable {
			public const int welcome_omlet = 2130842112;
		}

		public partial class Id {
			public const int tvStartScreenTitle = 2131431936;
			public const int tvStartVersion = 2131431937;
		}

		public partial class Layout {
			public const int screen_splash_arcade = 2130907648;
		}
	}
}
