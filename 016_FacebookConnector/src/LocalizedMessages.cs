/*
 * Maps fixed English error messages to Japanese text and builds connector exceptions from them.
 * One shared Instance fills a lookup table once, in its constructor. Localize reads that table.
 * CreateException passes the Instance to Sj.L together with an error code, the English message and
 * format arguments, so callers name the English text and translation goes through the instance.
 */
namespace FacebookConnector {
	//Facebook exception messages.
	internal class LocalizedMessages: eF {
		/// <summary>
		/// Keys are the exact English messages that callers pass, and values are the translated
		/// text. The table is filled only in the constructor and only read afterwards.
		/// </summary>
		KeyValueStore<string, string> translations = null;
		///<exclude/>
		protected internal LocalizedMessages(): base() {
			this.translations = new KeyValueStore<string, string>();
			// A caller's message must match a key character for character, placeholders included,
			// or Localize returns it untranslated. Each translation keeps the same {0}/{1}
			// placeholders, so the same format arguments fit either text.
			translations.P("Unable to process JSON response: conversion from byte to string failed.", "JSON応答を処理できません。バイトから文字列への変換に失敗しました。");
			translations.P("Invalid response.", "無効な応答です。");
			translations.P("Error parsing response data.", "応答データの解析でエラーがありました。");
			translations.P("The distance could not be converted into an int.", "距離を整数に変換できませんでした。");
			translations.P("The input {0} is required for this operation.", "この操作には入力{0}が必要です。");
			translations.P("Error attempting to delete Id {0}. {1}", "ID{0}の削除でエラーがありました。{1}");
			translations.P("Error attempting to unlike the target {0}. {1}", "ターゲット{0}のいいね！の取り消しでエラーがありました。{1}");
			translations.P("To retrieve an insights, you must specify the target, insight name, and period.", "インサイトを取得するには、IDまたはURLが必要です。または、URLの生成が可能なターゲット、インサイト名、または期間を指定できます。");
			translations.P("An invalid insert was attempted. Make sure that at least one writable field is specified in the insert.", "無効な挿入が試行されました。少なくとも1つの書き込み可能なフィールドが挿入に指定されていることを確認してください。");
			translations.P("Unable to understand privacy_type {0}. Enter OPEN, CLOSED, or SECRET.", "privacy_type{0}を解釈できません。OPEN、CLOSED、またはSECRETを入力してください。");
			translations.P("Error attempting to like the Id {0}. {1}", "ID{0}のいいね！でエラーがありました。{1}");
			translations.P("Either a link or a message must be specified when inserting a Post.", "投稿の挿入時には、リンクまたはメッセージのいずれかを指定する必要があります。");
			translations.P("Error attempting to update the event Id {0}. {1}", "イベントID{0}の更新でエラーがありました。{1}");
			translations.P("You must be using your own Facebook App to create and retrieve App Insights. Specify the OAuthClientId and OAuthClientSecret connection properties.", "アプリインサイトを作成および取得するには、独自のFacebookアプリを使用する必要があります。OAuthClientIdおよびOAuthClientSecret接続プロパティを指定してください。");
			translations.P("The OAuth Access Token must be specified to perform this operation.", "この操作を実行するには、OAuthアクセストークンを指定する必要があります。");
			translations.P("You must specify the Location connection string property to indicate where the schema file will be saved.", "Location接続文字列プロパティを指定して、スキーマファイルの保存場所を示す必要があります。");
			translations.P("Unable to authenticate as {0}. It is not authorized for use by the current account or Facebook app.", "{0}として認証できません。現在のアカウントまたはFacebookアプリでの使用は承認されていません。");
			translations.P("A target must be specified to perform this operation.", "この操作を実行するには、ターゲットを指定する必要があります。");
			translations.P("Either an Id or a target must be specified to retrieve {0}.", "{0}を取得するには、IDまたはターゲットのいずれかを指定する必要があります。");
			translations.P("Either a target must be specified or an access token must be set in the connection string to retrieve {0}.", "{0}を取得するには、ターゲットを指定するか、接続文字列でアクセストークンを指定する必要があります。");
			translations.P("Either an Id or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "{0}を取得するには、IDまたはSearchTermsを指定するか、接続文字列でアクセストークンを指定する必要があります。");
			translations.P("Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "{0}を取得するには、ID、Target、またはSearchTermsを指定するか、接続文字列でアクセストークンを指定する必要があります。");
			translations.P("Either an Id or a target must be specified to retrieve Insights.", "インサイトを取得するには、IDまたはターゲットのいずれかを指定する必要があります。");
			translations.P("Could not authenticate to Facebook: {0}.", "Facebookに対して認証できませんでした：{0}。");
			translations.P("Could not authenticate to Facebook. Refer to the help documentation for instructions on authenticating to Facebook.", "Facebookに対して認証できませんでした。Facebookに対する認証方法については、ヘルプドキュメントを参照してください。");
		}
		
		///<exclude/>
		public string Localize(string language, string message) {
			// Starting from the English message means every path that finds no translation returns
			// the input unchanged.
			string result = message;
			// Only a language equal to Sj.r triggers a lookup, and any other value skips it.
			// language must not be null, because Equals is called on it.
			if (language.Equals(Sj.r)) {
				string translated = translations.d(message);
				// A null from the lookup means the message has no entry, so the English text is
				// kept.
				if (translated != null) {
					result = translated;
				}
			}
			return result;
		}
		///<exclude/>
		public static FacebookException CreateException(string code, string message, params object[] args) {
		// Passing the shared Instance means translation uses the table built once; code and args
		// go through as given.
		FacebookException exception = Sj.L(Instance, code, message, args);
		return exception;
		}
		///<exclude/>
		public static LocalizedMessages Instance = new LocalizedMessages();
	}
}
