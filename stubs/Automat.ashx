<!DOCTYPE html>
<!-- Stand-in for Automat.ashx, the maker's own upgrade program, which is not part of this code.
     Control.ashx?act=Automat hands over to it; served here as a static page. -->
<html>
<head><meta charset="utf-8" /><title>Automat</title></head>
<body>
<p>这里是升级程序 Automat.ashx 的替身页面：升级程序由作者另行提供，不在本程序之内，此处不进行任何升级。</p>
<p>This is a stand-in for the upgrade program Automat.ashx, which the maker supplies separately; nothing is upgraded here.</p>
<p><a href="Control.ashx">返回管理后台 / Back to the admin panel</a></p>
</body>
</html>
