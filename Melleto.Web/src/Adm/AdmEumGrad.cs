namespace Melleto.Web.Adm {
    /// <summary>
    /// 用户等级: byte constants, since Grade is a byte and is compared with them directly
    /// </summary>
    public static class AdmEumGrad {
        /// <summary>没有权限</summary>
        public const byte Nothing = 0;
        /// <summary>发表者: posts and manages its own articles</summary>
        public const byte Publisher = 1;
        /// <summary>管理员: everything</summary>
        public const byte Manager = 2;
    }
}
