namespace BelnoRo.BMS.Torlerio {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   このクラスによって使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelnoRo.BMS.Torlerio.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup に対する現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   AbsoluteStateOfCharge のローカライズされた文字列を検索します。
        /// </summary>
        public static string AbsoluteStateOfCharge {
            get {
                return ResourceManager.GetString("AbsoluteStateOfCharge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   AdvicedChargeCurrent のローカライズされた文字列を検索します。
        /// </summary>
        public static string AdvicedChargeCurrent {
            get {
                return ResourceManager.GetString("AdvicedChargeCurrent", resourceCulture);
            }
        }

        /// <summary>
        ///   AverageCurrent のローカライズされた文字列を検索します。
        /// </summary>
        public static string AverageCurrent {
            get {
                return ResourceManager.GetString("AverageCurrent", resourceCulture);
            }
        }

        /// <summary>
        ///   印刷設定 のローカライズされた文字列を検索します。
        /// </summary>
        public static string catPrintSettings {
            get {
                return ResourceManager.GetString("catPrintSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Current のローカライズされた文字列を検索します。
        /// </summary>
        public static string Current {
            get {
                return ResourceManager.GetString("Current", resourceCulture);
            }
        }

        /// <summary>
        ///   CycleCount のローカライズされた文字列を検索します。
        /// </summary>
        public static string CycleCount {
            get {
                return ResourceManager.GetString("CycleCount", resourceCulture);
            }
        }

        /// <summary>
        ///   概要[単位 %] のローカライズされた文字列を検索します。
        /// </summary>
        public static string descPrintAbsoluteStateOfCharge {
            get {
                return ResourceManager.GetString("descPrintAbsoluteStateOfCharge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   概要[単位 A] のローカライズされた文字列を検索します。
        /// </summary>
        public static string descPrintAverageCurrent {
            get {
                return ResourceManager.GetString("descPrintAverageCurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   概要[単位 A] のローカライズされた文字列を検索します。
        /// </summary>
        public static string descPrintCurrent {
            get {
                return ResourceManager.GetString("descPrintCurrent", resourceCulture);
            }
        }

        /// <summary>
        ///   概要[単位 回] のローカライズされた文字列を検索します。
        /// </summary>
        public static string descPrintCycleCount {
            get {
                return ResourceManager.GetString("descPrintCycleCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   概要[単位 Wh] のローカライズされた文字列を検索します。
        /// </summary>
        public static string descPrintFullChargedCapacity {
            get {
                return ResourceManager.GetString("descPrintFullChargedCapacity", resourceCulture);
            }
        }

        /// <summary>
        ///   概要[単位 Wh] のローカライズされた文字列を検索します。
        /// </summary>
        public static string descPrintRemainingCapacity {
            get {
                return ResourceManager.GetString("descPrintRemainingCapacity", resourceCulture);
            }
        }

        /// <summary>
        ///   概要[単位 ℃] のローカライズされた文字列を検索します。
        /// </summary>
        public static string descPrintTemperature {
            get {
                return ResourceManager.GetString("descPrintTemperature", resourceCulture);
            }
        }

        /// <summary>
        ///   概要[単位 V] のローカライズされた文字列を検索します。
        /// </summary>
        public static string descPrintVoltage {
            get {
                return ResourceManager.GetString("descPrintVoltage", resourceCulture);
            }
        }

        /// <summary>
        ///   FullChargedCapacityAh のローカライズされた文字列を検索します。
        /// </summary>
        public static string FullChargedCapacityAh {
            get {
                return ResourceManager.GetString("FullChargedCapacityAh", resourceCulture);
            }
        }

        /// <summary>
        ///   LastChargeTime のローカライズされた文字列を検索します。
        /// </summary>
        public static string LastChargeTime {
            get {
                return ResourceManager.GetString("LastChargeTime", resourceCulture);
            }
        }

        /// <summary>
        ///   MaximumChargeTimeInterval のローカライズされた文字列を検索します。
        /// </summary>
        public static string MaximumChargeTimeInterval {
            get {
                return ResourceManager.GetString("MaximumChargeTimeInterval", resourceCulture);
            }
        }

        /// <summary>
        ///   絶対充電率[％] のローカライズされた文字列を検索します。
        /// </summary>
        public static string namePrintAbsoluteStateOfCharge {
            get {
                return ResourceManager.GetString("namePrintAbsoluteStateOfCharge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   電流数[A] のローカライズされた文字列を検索します。
        /// </summary>
        public static string namePrintAverageCurrent {
            get {
                return ResourceManager.GetString("namePrintAverageCurrent", resourceCulture);
            }
        }

        /// <summary>
        ///   電流[A] のローカライズされた文字列を検索します。
        /// </summary>
        public static string namePrintCurrent {
            get {
                return ResourceManager.GetString("namePrintCurrent", resourceCulture);
            }
        }

        /// <summary>
        ///   サイクル数[回] のローカライズされた文字列を検索します。
        /// </summary>
        public static string namePrintCycleCount {
            get {
                return ResourceManager.GetString("namePrintCycleCount", resourceCulture);
            }
        }

        /// <summary>
        ///   満充電容量[Wh] のローカライズされた文字列を検索します。
        /// </summary>
        public static string namePrintFullChargedCapacity {
            get {
                return ResourceManager.GetString("namePrintFullChargedCapacity", resourceCulture);
            }
        }

        /// <summary>
        ///   残容量[Wh] のローカライズされた文字列を検索します。
        /// </summary>
        public static string namePrintRemainingCapacity {
            get {
                return ResourceManager.GetString("namePrintRemainingCapacity", resourceCulture);
            }
        }

        /// <summary>
        ///   温度[℃] のローカライズされた文字列を検索します。
        /// </summary>
        public static string namePrintTemperature {
            get {
                return ResourceManager.GetString("namePrintTemperature", resourceCulture);
            }
        }

        /// <summary>
        ///   電圧[V] のローカライズされた文字列を検索します。
        /// </summary>
        public static string namePrintVoltage {
            get {
                return ResourceManager.GetString("namePrintVoltage", resourceCulture);
            }
        }

        /// <summary>
        ///   Torlerio のローカライズされた文字列を検索します。
        /// </summary>
        public static string nodeName {
            get {
                return ResourceManager.GetString("nodeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RelativeStateOfCharge のローカライズされた文字列を検索します。
        /// </summary>
        public static string RelativeStateOfCharge {
            get {
                return ResourceManager.GetString("RelativeStateOfCharge", resourceCulture);
            }
        }

        /// <summary>
        ///   RemainingCapacityAh のローカライズされた文字列を検索します。
        /// </summary>
        public static string RemainingCapacityAh {
            get {
                return ResourceManager.GetString("RemainingCapacityAh", resourceCulture);
            }
        }

        /// <summary>
        ///   Temperature のローカライズされた文字列を検索します。
        /// </summary>
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }

        /// <summary>
        ///   Voltage のローカライズされた文字列を検索します。
        /// </summary>
        public static string Voltage {
            get {
                return ResourceManager.GetString("Voltage", resourceCulture);
            }
        }

        /// <summary>
        ///   Voltage(D1) のローカライズされた文字列を検索します。
        /// </summary>
        public static string VoltageData1 {
            get {
                return ResourceManager.GetString("VoltageData1", resourceCulture);
            }
        }

        /// <summary>
        ///   Voltage(D2) のローカライズされた文字列を検索します。
        /// </summary>
        public static string VoltageData2 {
            get {
                return ResourceManager.GetString("VoltageData2", resourceCulture);
            }
        }
    }
}
