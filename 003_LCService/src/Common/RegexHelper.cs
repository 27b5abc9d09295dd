/*
 * Finds where an email address, web URL, phone number or Japanese place-name address starts in a
 * piece of text, returning that index, or Int32.MaxValue when nothing qualifies. The Contains*
 * extensions run one pattern built by GetRegex and report the first match. GetMagicTextIndex sends
 * the text to a stricter Filter* routine for the requested type, wrapped in ConditionalRun so that
 * any exception is logged and becomes the same Int32.MaxValue as "not found". The address check
 * shares a lazily built, static length-indexed lookup of place names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LCService.Wcf.Contract;

namespace LCService.Common
{
    public static class RegexHelper
    {
        /// <summary>
        /// Place names from _address with whitespace stripped, grouped by character count;
        /// FilterAddress fills it on its first call. Sorted keys mean shorter names are tried
        /// first.
        /// </summary>
        static private SortedDictionary<int, List<string>> _addressMap = null;
        /// <summary>
        /// One place name per line: prefectures, then municipalities, districts and wards. Some
        /// lines carry inner spaces, which are stripped before the names are stored or compared.
        /// </summary>
        private const string _address =

 @"愛知県
愛媛県
茨城県
岡山県
沖縄県
岩手県
岐阜県
宮崎県
宮城県
京都府
熊本県
群馬県
広島県
香川県
高知県
佐賀県
埼玉県
三重県
山形県
山口県
山梨県
滋賀県
鹿児島県
秋田県
新潟県
神奈川県
青森県
静岡県
石川県
千葉県
大阪府
大分県
長崎県
長野県
鳥取県
島根県
東京都
徳島県
栃木県
奈良県
富山県
福井県
福岡県
福島県
兵庫県
北海道
和歌山県
あきる野市
あま市
あわら市
いすみ市
いちき串木野市
いなべ市
いわき市
うきは市
うるま市
えびの市
かすみがうら市
かほく市
さいたま市
さくら市
さぬき市
たつの市
つがる市
つくばみらい市
つくば市
にかほ市
ひたちなか市
ふじみ野市
みどり市
みやま市
みよし市
むつ市
阿賀野市
阿寒郡
阿久根市
阿蘇郡
阿蘇市
阿南市
阿波市
阿武郡
愛甲郡
愛西市
愛知郡
姶良郡
姶良市
旭市
旭川市
葦北郡
芦屋市
芦別市
虻田郡
綾歌郡
綾瀬市
綾部市
安芸郡
安芸高田市
安芸市
安城市
安達郡
安中市
安曇野市
安八郡
安房郡
安来市
鞍手郡
伊賀市
伊具郡
伊佐市
伊勢原市
伊勢崎市
伊勢市
伊達郡
伊達市
伊丹市
伊都郡
伊東市
伊豆の国市
伊豆市
伊那市
伊万里市
伊予郡
伊予市
夷隅郡
井原市
磯城郡
磯谷郡
一関市
一宮市
壱岐市
稲城市
稲沢市
稲敷郡
稲敷市
茨木市
印西市
印旛郡
員弁郡
隠岐郡
宇佐市
宇治市
宇城市
宇陀郡
宇陀市
宇都宮市
宇土市
宇部市
宇和島市
羽曳野市
羽咋郡
羽咋市
羽生市
羽村市
羽島郡
羽島市
雨竜郡
臼杵市
浦安市
浦河郡
浦添市
雲仙市
雲南市
英田郡
益田市
越前市
越谷市
越智郡
奄美市
延岡市
燕市
猿島郡
遠賀郡
遠田郡
遠野市
塩尻市
塩谷郡
塩竈市
奥州市
奥尻郡
横手市
横須賀市
横浜市
岡崎市
岡山市
岡谷市
沖縄市
桶川市
牡鹿郡
乙訓郡
下伊那郡
下益城郡
下関市
下高井郡
下妻市
下松市
下新川郡
下水内郡
下田市
下都賀郡
下閉伊郡
下北郡
下野市
下呂市
加賀郡
加賀市
加古郡
加古川市
加須市
加西市
加東市
加美郡
加茂郡
加茂市
可児郡
可児市
嘉穂郡
嘉麻市
歌志内市
河沼郡
河西郡
河東郡
河内郡
河内長野市
河北郡
花巻市
我孫子市
賀茂郡
会津若松市
海草郡
海津市
海南市
海部郡
海老名市
貝塚市
各務原市
角田市
額田郡
掛川市
笠岡市
笠間市
橿原市
潟上市
滑川市
葛城市
葛飾区
樺戸郡
蒲郡 市
蒲生郡
釜石市
鎌ケ谷市
鎌倉市
鴨川市
茅ヶ崎市
茅部郡
茅野市
刈羽郡
刈谷市
刈田郡
寒河江市
甘楽郡
肝属郡
観音寺市
関市
館山市
館林市
丸亀市
岸和田市
岩見沢市
岩国市
岩手郡
岩出市
岩沼市
岩瀬郡
岩船郡
岩倉市
岩内郡
岩美郡
喜多郡
喜多方市
嬉野市
岐阜市
気仙郡
気仙沼市
紀の川市
亀岡市
亀山市
亀田郡
宜野湾市
菊川市
菊池郡
菊池市
吉川市
吉田郡
吉野郡
吉野川市
杵築市
杵島郡
久遠郡
久喜市
久慈郡
久慈市
久世郡
久米郡
久留米市
宮古郡
宮古市
宮古島市
宮崎市
宮若市
宮城郡
宮津市
球磨郡
牛久市
魚沼市
魚津市
京丹後市
京田辺市
京都郡
京都市
境港市
橋本市
狭山市
玉名郡
玉名市
玉野市
桐生市
近江八幡市
金沢市
九戸郡
玖珂郡
玖珠郡
駒ヶ根市
空知郡
串間市
釧路郡
釧路市
熊谷市
熊本市
熊毛郡
熊野市
栗原市
栗東市
桑名郡
桑名市
君津市
郡 山市
郡 上市
恵庭市
恵那市
結城郡
結城市
犬山市
犬上郡
見附市
古宇郡
古河市
古賀市
古平郡
戸田市
湖西市
湖南市
五所川原市
五泉市
五島市
五條市
呉市
吾妻郡
吾川郡
御所市
御前崎市
御蔵島村
御殿場市
御坊市
交野市
光市
厚岸郡
厚木市
向日市
幸手市
広島市
広尾郡
弘前市
江戸川区
江津市
江田島市
江東区
江南市
江別市
港区
甲賀市
甲州市
甲斐市
甲府市
荒川区
荒尾市
行橋市
行田市
行方市
香芝市
香取郡
香取市
香川郡
香南市
香美市
高岡郡
高岡市
高砂市
高座郡
高崎市
高山市
高市
高松市
高石市
高知市
高槻市
高島市
高萩市
高浜市
高梁市
鴻巣市
合志市
国東市
国頭郡
国分寺市
国立市
黒石市
黒川郡
黒部市
狛江市
今治市
今立郡
根室市
佐賀市
佐久市
佐世保市
佐倉市
佐渡市
佐波郡
佐伯市
佐野市
佐用郡
沙流郡
砂川市
座間市
最上郡
坂井市
坂戸市
坂出市
坂東市
阪南市
堺市
桜井市
桜川市
札幌市
薩摩郡
薩摩川内市
鯖江市
三井郡
三浦郡
三浦市
三笠市
三郷市
三原市
三戸郡
三好郡
三好市
三次市
三重郡
三条市
三鷹市
三宅島三宅村
三沢市
三田市
三島郡
三島市
三方郡
三方上中郡
三豊市
三木市
三養基郡
三潴郡
山越郡
山形市
山県郡
山県市
山口市
山鹿市
山武郡
山武市
山辺郡
山本郡
山陽小野田市
山梨市
四街道市
四国中央市
四日市 市
四万十市
四條畷市
士別市
市 原市
市 川市
志布志市
志摩市
志木市
指宿市
枝幸郡
糸魚川市
糸島市
糸満市
紫波郡
児玉郡
児湯郡
爾志郡
鹿屋市
鹿角郡
鹿角市
鹿児島郡
鹿児島市
鹿沼市
鹿足郡
鹿島郡
鹿島市
鹿嶋市
宍粟市
七尾市
室戸市
室蘭市
篠山市
柴田郡
射水市
斜里郡
取手市
守口市
守山市
守谷市
珠洲市
酒田市
寿都郡
周智郡
周南市
宗像市
宗谷郡
洲本市
秋田市
習志野市
十勝郡
十日町市
十和田市
渋川市
渋谷区
宿毛市
出雲市
出水郡
出水市
春日井市
春日市
春日部市
駿東郡
所沢市
勝浦郡
勝浦市
勝山市
勝田郡
小笠原村
小金井市
小郡 市
小県郡
小山市
小諸市
小松市
小松島市
小城市
小千谷市
小樽市
小田郡
小田原市
小豆郡
小美玉市
小浜市
小平市
小牧市
小野市
小矢部市
小林市
庄原市
昭島市
松浦市
松原市
松戸市
松江市
松阪市
松山市
松前郡
松本市
沼津市
沼田市
焼津市
上伊那郡
上磯郡
上益城郡
上越市
上高井郡
上山市
上水内郡
上川郡
上天草市
上田市
上尾市
上浮穴郡
上閉伊郡
上北郡
上野原市
城陽市
常滑市
常総市
常陸太田市
常陸大宮市
常呂郡
埴科郡
寝屋川市
新潟市
新冠郡
新宮市
新居浜市
新見市
新座市
新宿区
新庄市
新城市
新島村
新発田市
榛原郡
深川市
深谷市
真岡市
真庭郡
真庭市
神戸市
神崎郡
神埼郡
神埼市
神栖市
神石郡
神津島村
秦野市
人吉市
仁多郡
諏訪郡
諏訪市
須賀川市
須坂市
須崎市
逗子市
吹田市
垂水市
水戸市
水俣市
瑞穂市
瑞浪市
杉並区
裾野市
世田谷区
世羅郡
瀬戸市
瀬戸内市
瀬棚郡
成田市
清須市
清瀬市
生駒郡
生駒市
盛岡市
西宇和郡
西臼杵郡
西海市
西蒲原郡
西宮市
西春日井郡
西諸県郡
西松浦郡
西条市
西村山郡
西多摩郡
西置賜郡
西津軽郡
西都市
西東京市
西之表市
西伯郡
西白河郡
西八代郡
西磐井郡
西彼杵郡
西尾市
西牟婁郡
西予市
西脇市
青ヶ島村
青森市
青梅市
静岡市
石岡市
石垣市
石巻市
石狩郡
石狩市
石川郡
積丹郡
赤磐市
赤平市
赤穂郡
赤穂市
摂津市
仙台市
仙北郡
仙北市
千曲市
千歳市
千代田区
千葉市
川越市
川口市
川崎市
川上郡
川西市
川辺郡
泉佐野市
泉大津市
泉南郡
泉南市
泉北郡
浅口郡
浅口市
船井郡
船橋市
前橋市
善通寺市
曽於郡
曽於市
双葉郡
倉吉市
倉敷市
匝瑳市
相楽郡
相生市
相馬郡
相馬市
相模原市
糟屋郡
総社市
草加市
草津市
増毛郡
足寄郡
足柄下郡
足柄上郡
足利市
足立区
速見郡
袖ケ浦市
村山市
村上市
多可郡
多賀城市
多気郡
多久市
多治見市
多摩市
多野郡
太宰府市
太田市
対馬市
帯広市
胎内市
袋井市
台東区
大垣市
大館市
大月市
大阪狭山市
大阪市
大崎市
大洲市
大沼郡
大仙市
大川市
大船渡市
大村市
大竹市
大町市
大津市
大田区
大田原市
大田市
大島郡
大島町
大東市
大飯郡
大府市
大分市
大牟田市
大網白里市
大野郡
大野市
大野城市
大里郡
大和郡 山市
大和高田市
大和市
滝川市
滝沢市
丹羽郡
丹生郡
丹波市
淡路市
胆沢郡
男鹿市
知多郡
知多市
知立市
池田市
稚内市
築上郡
竹原市
竹田市
筑後市
筑紫郡
筑紫野市
筑西市
秩父郡
秩父市
中央区
中央市
中間市
中巨摩郡
中魚沼郡
中郡
中新川郡
中川郡
中津軽郡
中津市
中津川市
中頭郡
中野区
中野市
仲多度郡
朝霞市
朝倉郡
朝倉市
朝来市
潮来市
町田市
調布市
銚子市
長井市
長岡京市
長岡郡
長岡市
長久手市
長崎市
長生郡
長浜市
長門市
長野市
鳥羽市
鳥取市
鳥栖市
直方市
津久見市
津山市
津市
津島市
綴喜郡
鶴ヶ島市
鶴岡市
笛吹市
天塩郡
天草郡
天草市
天童市
天理市
田原市
田川郡
田川市
田村郡
田村市
田辺市
田方郡
登米市
登別市
都窪郡
都城市
都留市
砺波市
度会郡
土浦市
土岐市
土佐郡
土佐市
土佐清水市
唐津市
島原市
島尻郡
島田市
島牧郡
東かがわ市
東茨城郡
東臼杵郡
東温市
東海市
東蒲原郡
東久留米市
東近江市
東金市
東御市
東広島市
東国東郡
東根市
東諸県郡
東松浦郡
東松山市
東松島市
東村山郡
東村山市
東大阪市
東大和市
東置賜郡
東筑摩郡
東津軽郡
東田川郡
東伯郡
東白川郡
東彼杵郡
東牟婁郡
湯沢市
藤井寺市
藤岡市
藤枝市
藤沢市
藤津郡
徳島市
栃木市
苫小牧市
苫前郡
苫田郡
敦賀市
奈良市
那珂郡
那珂市
那賀郡
那須烏山市
那須塩原市
那須郡
那覇市
南アルプス市
南あわじ市
南さつま市
南宇和郡
南河内郡
南会津郡
南蒲原郡
南巨摩郡
南魚沼郡
南魚沼市
南九州市
南国市
南佐久郡
南埼玉郡
南秋田郡
南松浦郡
南城市
南条郡
南相馬市
南足柄市
南丹市
南津軽郡
南都留郡
南砺市
南島原市
南房総市
南牟婁郡
南陽市
二海郡
二戸郡
二戸市
二本松市
尼崎市
廿日市市
日光市
日向市
日高郡
日高市
日進市
日置市
日田市
日南市
日野郡
日野市
日立市
入間郡
入間市
韮崎市
熱海市
能代市
能美郡
能美市
萩市
柏原市
柏崎市
柏市
白井市
白岡市
白河市
白糠郡
白山市
白石市
白老郡
函館市
幡多郡
八王子市
八街市
八戸市
八重山郡
八女郡
八女市
八丈島八丈町
八千代市
八代郡
八代市
八潮市
八頭郡
八幡市
八幡浜市
八幡平市
八尾市
半田市
板橋区
板野郡
飯山市
飯石郡
飯塚市
飯田市
飯能市
磐田市
比企郡
飛騨市
備前市
尾花沢市
尾張旭市
尾道市
尾鷲市
美唄市
美作市
美祢市
美濃加茂市
美濃市
美馬郡
美馬市
美方郡
彦根市
姫路市
標津郡
氷見市
品川区
浜松市
浜田市
不破郡
富岡市
富山市
富士吉田市
富士宮市
富士見市
富士市
富津市
富田林市
富里市
富良野市
府中市
武蔵村山市
武蔵野市
武雄市
舞鶴市
福井市
福岡市
福山市
福生市
福知山市
福津市
福島市
文京区
平戸市
平川市
平塚市
米原市
米子市
米沢市
碧南市
別府市
宝塚市
芳賀郡
豊岡市
豊橋市
豊見城市
豊後高田市
豊後大野市
豊川市
豊前市
豊中市
豊田郡
豊田市
豊島区
豊能郡
豊明市
飽海郡
鳳珠郡
鉾田市
防府市
北安曇郡
北茨城市
北宇和郡
北葛城郡
北葛飾郡
北蒲原郡
北九州市
北区
北群馬郡
北見市
北広島市
北佐久郡
北秋田郡
北秋田市
北諸県郡
北松浦郡
北上市
北設楽郡
北相馬郡
北足立郡
北村山郡
北津軽郡
北斗市
北杜市
北都留郡
北本市
北牟婁郡
北名古屋市
墨田区
牧之原市
幌泉郡
本吉郡
本宮市
本庄市
本巣郡
本巣市
枚方市
枕崎市
箕面市
妙高市
霧島市
名寄市
名古屋市
名護市
名取市
名西郡
名張市
名東郡
明石市
鳴門市
茂原市
網走郡
網走市
木更津市
木曽郡
木津川市
木田郡
目黒区
目梨郡
紋別郡
紋別市
門真市
耶麻郡
野洲市
野田市
野付郡
野々市 市
弥富市
矢板市
柳井市
柳川市
勇払郡
揖斐郡
揖保郡
有珠郡
有田郡
有田市
由布市
由利本荘市
邑楽郡
邑智郡
雄勝郡
夕張郡
夕張市
余市
余市郡
与謝郡
様似郡
養父市
養老郡
利根郡
利尻郡
利島村
陸前高田市
立川市
流山市
留萌郡
留萌市
龍ケ崎市
輪島市
礼文郡
鈴鹿市
練馬区
蓮田市
和歌山市
和賀郡
和気郡
和光市
和泉市
亘理郡
蕨市
檜山郡
諫早市";


        /// <summary>
        /// Only Email, InternetURL and Phone have patterns here; any other type throws
        /// ArgumentOutOfRangeException. A phone number is 3 to 12 digits, with the separators that
        /// FilterPhoneNumber allows between them.
        /// </summary>
        static Regex GetRegex(ClipboardItemType type)
        {
            switch (type)
            {
                case ClipboardItemType.Email:
                    return new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
                case ClipboardItemType.InternetURL:
                    return new Regex(@"http://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");
                case ClipboardItemType.Phone:
                    // One digit followed by 2 to 11 more digits, each optionally preceded by
                    // separators, so "03-1234-5678" matches as a whole.
                    return new Regex(@"\d([\s\-(#)+]*\d){2,11}");
                default:
                    throw new ArgumentOutOfRangeException(@"Type can not be recognized: " + type.ToString());
            }
        }

        public static int ContainsEmail(this string content)
        {
            var regex = RegexHelper.GetRegex(ClipboardItemType.Email);
            var match = regex.Match(content);
            // Returns the index of the first match, or Int32.MaxValue when there is no match or
            // the content is empty or whitespace only. Int32.MaxValue sorts after every real
            // index.
            return String.IsNullOrWhiteSpace(content) ? Int32.MaxValue : (match.Success ? match.Index : Int32.MaxValue);
        }

        public static int ContainsInternetURL(this string content)
        {
            var regex = RegexHelper.GetRegex(ClipboardItemType.InternetURL);
            var match = regex.Match(content);
            return String.IsNullOrWhiteSpace(content) ? Int32.MaxValue : (match.Success ? match.Index : Int32.MaxValue);
        }

        public static int ContainsPhoneNo(this string content)
        {
            var regex = RegexHelper.GetRegex(ClipboardItemType.Phone);
            var match = regex.Match(content);
            return String.IsNullOrWhiteSpace(content) ? Int32.MaxValue : (match.Success ? match.Index : Int32.MaxValue);
        }

        /// <summary>
        /// Accepts the text only if it consists entirely of digits and phone separators and holds 3
        /// to 12 digits. It returns the index of the first digit rather than the index of the first
        /// match.
        /// </summary>
        static int FilterPhoneNumber(string content)
        {
            int minLength = 3;
            int maxLength = 12;

            // Removes every allowed character: digits, whitespace, '-', '(', '#', ')' and '+'.
            // Anything that remains means the text holds other characters.
            Regex regex2 = new Regex("[0-9\\s\\-(#)+]");
            string result = regex2.Replace(content, "").ToString();

            // Example: "(03) 1234-5678" leaves nothing after the removal and has 10 digits, so the
            // result is 1. "Tel 0312" leaves "Tel" and fails. Empty content passes this check but
            // has 0 digits, so it also fails.
            if (result.Length == 0)
            {
                Regex numFinder = new Regex("[0-9]");
                var subCol = numFinder.Matches(content);

                if (subCol.Count >= minLength && subCol.Count <= maxLength)
                {
                    // The index of the first digit, so leading separators such as "(" are skipped.
                    return subCol[0].Index;
                }
            }

            return Int32.MaxValue;
        }

        /// <summary>
        /// returns the first index of param content who passes the email definiton
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        static int FilterEmail(string content)
        {
            int result = Int32.MaxValue;
            // Same pattern as GetRegex uses for Email. The second regex takes the local part,
            // including the '@', out of the matched address.
            Regex regex = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
            Regex userNameRegex = new Regex(@"\w+([-+.]\w+)*@");//user name

            //filter email address
            if (regex != null)
            {
                var Match = regex.Match(content);
                // Group 0 is the whole match, so this is the start index of the first address-like
                // substring.
                result = String.IsNullOrWhiteSpace(content) ? Int32.MaxValue : (Match.Groups[0].Success ? Match.Groups[0].Index : Int32.MaxValue);

                if (userNameRegex != null && result != Int32.MaxValue)
                {
                    // Limits applied to the matched address: at most 255 characters overall and at
                    // most 64 before the '@'.
                    int emailTotalLength = 255;
                    int emailUserNameLength = 64;
                    bool emailAddressValid = false;
                    if (Match.Groups[0].Length <= emailTotalLength)
                    {
                        //check email username length, max is 64
                        var userNameMatch = userNameRegex.Match(Match.Groups[0].Value);
                        // The username match includes the trailing '@', hence the +1. Example: a
                        // 64-character local part gives a length of 65 and passes; 65 characters
                        // give 66 and fail.
                        if (userNameMatch.Groups[0].Success && userNameMatch.Groups[0].Length <= emailUserNameLength + 1/* the @ sign is included*/)
                        {
                            emailAddressValid = true;
                        }
                    }
                    // A match that breaks either limit gives Int32.MaxValue. No later match in the
                    // content is tried.
                    result = emailAddressValid ? result : Int32.MaxValue;
                }
            }

            return result;
        }

        static int FilterInternetURL(string content)
        {
            int result = Int32.MaxValue;
            Regex regex;
            // Accepts both http and https, then a dotted host and an optional path.
            regex = new Regex(@"(http|https)://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");

            var match = regex.Match(content);
            result = String.IsNullOrWhiteSpace(content) ? Int32.MaxValue : (match.Groups[0].Success ? match.Groups[0].Index : Int32.MaxValue);

            return result;
        }

        /// <summary>
        /// Returns 0 when the content, ignoring whitespace, starts with a listed place name,
        /// otherwise Int32.MaxValue. A name appearing later in the text is not found.
        /// </summary>
        static int FilterAddress(string content)
        {
            Regex regex2 = new Regex("[\\s]");

            // Built once and kept for every later call.
            if (_addressMap == null)
            {
                _addressMap = new SortedDictionary<int, List<string>>();

                // The literal's line breaks are those of this source file, whatever the platform.
                var head = _address.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in head)
                {
                    // Stripping whitespace makes an entry such as "蒲郡 市" compare as "蒲郡市". Its key
                    // is the length after stripping.
                    string temp = regex2.Replace(item, "");
                    // Entries of equal length share one list. A duplicate name is added again,
                    // which does not change the result.
                    if (_addressMap.ContainsKey(temp.Length))
                    {
                        _addressMap[temp.Length].Add(temp);
                    }
                    else
                    {
                        List<string> lengthList = new List<string>() { temp };
                        _addressMap.Add(temp.Length, lengthList);
                    }
                }
            }

            // Whitespace is removed from the input as well, so spaces inside or before a place
            // name do not prevent a match.
            string withoutSpace = regex2.Replace(content, "");
            foreach (var item in _addressMap)
            {
                // Keys longer than the input are skipped, which keeps Substring within range. For
                // each remaining length, the prefix of that many characters is looked up in that
                // length's list.
                if (withoutSpace.Length >= item.Key)
                {
                    var tempHead = withoutSpace.Substring(0, item.Key);
                    if (item.Value.Contains(tempHead))
                    {
                        // The match is anchored at the start of the text, so the index is always
                        // 0.
                        return 0; /*the whole address is health, no need to cut*/
                    }
                }
            }

            return Int32.MaxValue;
        }

        /// <summary>
        /// Check item type and content.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int GetMagicTextIndex(this string content, ClipboardItemType type)
        {
            // Each Filter* call is wrapped so that an exception inside it, such as the one a regex
            // call raises on null content, yields Int32.MaxValue instead of escaping.
            switch (type)
            {
                case ClipboardItemType.Email:
                    return ConditionalRun(() => FilterEmail(content));
                case ClipboardItemType.InternetURL:
                    return ConditionalRun(() => FilterInternetURL(content));
                case ClipboardItemType.Phone:
                    return ConditionalRun(() => FilterPhoneNumber(content));
                // Address has only a prefix check and no Contains* counterpart or GetRegex
                // pattern.
                case ClipboardItemType.Address:
                    return ConditionalRun(() => FilterAddress(content));
                // Types without a filter return "not found" instead of throwing, unlike GetRegex.
                default:
                    return Int32.MaxValue;
            }
        }

        /// <summary>
        /// Runs the delegate and passes its result through unchanged. Any exception is logged and
        /// turned into Int32.MaxValue, so a caller cannot tell a failure from a miss.
        /// </summary>
        public static int ConditionalRun(Func<int> f)
        {
            try
            {
                return f();
            }
            catch (Exception ex)
            {
                // The log message includes the exception's full ToString text.
                SimpleLogger.LogError("RegexHelper occur error: " + ex);
            }
            return Int32.MaxValue;
        }
    }
}
